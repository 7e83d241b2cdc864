/*
 * Provides completion lists and help text for the script editor by evaluating Python in a script
 * scope of its own. Evaluate runs the editor's statements, binds the requested expression, and
 * builds the list from the kind of result it gets: a Python module's dictionary, a .NET namespace
 * tracker, enum names, or dir() output sorted by evaluating type() on each member. Names and image
 * indexes are returned as parallel lists. The module list is cached after the first call, but
 * module items are looked up again on every call. EvaluateHelp briefly points the scope's output
 * at a buffer to capture what help() prints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using ScriptEditor.Model;
using IronPython.Runtime;
using IronPython.Runtime.Types;
using Microsoft.Scripting;
using Microsoft.Scripting.Actions;
using Microsoft.Scripting.Runtime;

namespace RhinoDLR_Python
{
    class Intellisense
    {
        public Intellisense()
        {
            // The scope gets the plug-in's search paths, so imports resolve the same way they do
            // in scripts.
            m_intellisense_scope = new RhinoPython.PythonScriptScope();
            m_intellisense_scope.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
        }

        public static bool Enabled = true;
        readonly RhinoPython.PythonScriptScope m_intellisense_scope;
        
        public RhinoPython.PythonScriptScope Scope{ get { return m_intellisense_scope; } }

        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.StartsWith(System.String,System.StringComparison)")]
        public List<string> GetModuleList()
        {
            // The list is assigned before the try, so if the sys lookup fails, only the four fixed
            // names are cached and the lookup is never tried again.
            if (m_autocomplete_modules == null)
            {
                m_autocomplete_modules = new List<string>(new[] {
                    "rhinoscriptsyntax", "scriptcontext", "Rhino", "System"
                });

                object result;
                try
                {
                    // Imports sys and evaluates its builtin module names, skipping any that start
                    // with an underscore; "random" is added only when the tuple came back.
                    result = ((Rhino.Runtime.PythonScript)m_intellisense_scope).EvaluateExpression("import sys", "sys.builtin_module_names");
                    PythonTuple t = result as IronPython.Runtime.PythonTuple;
                    if (t != null)
                    {
                        for (int i = 0; i < t.Count; i++)
                        {
                            string s = t[i].ToString();
                            if (!s.StartsWith("_"))
                                m_autocomplete_modules.Add(s);
                        }
                        m_autocomplete_modules.Add("random");
                    }
                }
                catch (Exception) { }
            }
            // Returns a copy, so callers can change the list without affecting the cache.
            return new List<string>(m_autocomplete_modules);
        }

        public List<string> GetModuleItems(string modulename)
        {
            List<string> rc = null;
            if (!String.IsNullOrEmpty(modulename))
            {
                object result;
                try
                {
                    // The module name is pasted into Python source, and the import really runs in
                    // this scope; any failure makes the result null.
                    result = ((Rhino.Runtime.PythonScript)m_intellisense_scope).EvaluateExpression("import " + modulename, "dir(" + modulename + ")");
                }
                catch (Exception) 
                { 
                    result = null;
                }
                
                PythonList list = result as PythonList;
                if (list != null && list.Count > 0)
                {
                    rc = new List<string>();

                    for (int i = 0; i < list.Count; i++)
                    {
                        string s = list[i].ToString();

                        // If the module defines __all__ as a list, its entries replace everything
                        // collected so far and are returned at once, including names with
                        // underscores. This evaluation is outside the try, so an exception from it
                        // reaches the caller.
                        if (s == "__all__")
                        {
                            PythonList all = m_intellisense_scope.EvaluateExpression(modulename + ".__all__") as PythonList;
                            if (all != null)
                            {
                                rc = new List<string>(all.Count);
                                for (int j = 0; j < all.Count; j++)
                                    rc.Add(all[j].ToString());
                                return rc;
                            }
                        }

                        if (!s.StartsWith("_"))
                            rc.Add(s);
                    }

                    // Returns null rather than an empty list, so callers need to test only for
                    // null.
                    if (rc.Count < 1)
                        rc = null;
                }
            }
            return rc;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1310:SpecifyStringComparison")]
        public bool IsRhinoScriptSyntaxFunction(string name)
        {
            // Imports and lists rhinoscriptsyntax again on each call; the match ignores case, so
            // "addpoint" matches "AddPoint".
            List<string> items = GetModuleItems("rhinoscriptsyntax");
            if (items == null)
                return false;
            for (int i = 0; i < items.Count; i++)
                if (string.Compare(items[i], name, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            return false;
        }

        #region --- doc and control management ---

        List<string> m_autocomplete_modules;
        ScriptForm m_form;

        public void SetForm(ScriptForm form, RhinoDLR_Python.Controls.LibraryBrowserCtrl lib_browser)
        {
            m_form = form;
            // Anything printed while completion code runs appears in the editor's output pane.
            m_intellisense_scope.Output = m_form.WriteOutput;
        }
        #endregion

        #region --- evaluation service ---

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.EndsWith(System.String)")]
        [SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.StartsWith(System.String,System.StringComparison)")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public bool Evaluate(string statements, string evalItem, out List<string> names, out List<int> images)
        {
            // The outputs are never null, even on failure, and they stay parallel: images[i] is
            // the icon index for names[i].
            names = new List<string>();
            images = new List<int>();
            bool rc = false;
            string cwd = null;
            bool changeDir = false;
            try
            {
                // Set the current directory so that "import" statement will look in the correct location
               
                var doc = Documents.ActiveDocument;
                // The current directory is saved first, and it is restored in finally only if it
                // was changed.
                cwd = Directory.GetCurrentDirectory();
                if (doc != null && !string.IsNullOrEmpty(doc.FullPath))
                {
                    string dir = Path.GetDirectoryName(doc.FullPath);
                    Directory.SetCurrentDirectory(dir);
                    changeDir = true;
                }

                // The editor's statements run in full, so their side effects happen during
                // completion. Then evalItem is bound to _evalresult_; for example, with statements
                // "import math" and evalItem "math", the result is the module.
                m_intellisense_scope.ExecuteScript(statements + "\n_evalresult_ = " + evalItem);
                object eval_result = m_intellisense_scope.GetVariable("_evalresult_");

                IronPython.Runtime.PythonModule module = eval_result as IronPython.Runtime.PythonModule;
                NamespaceTracker nstracker = eval_result as NamespaceTracker;

                // Three branches by kind of result: a Python module, a .NET namespace, or any
                // other object or type.
                if (module != null)
                {
                    List<string> submodules = new List<string>();
                    PythonDictionary dct = module.Get__dict__();
                    var list = new List<object>(dct.items());
                    for (int i = 0; i < list.Count; i++)
                    {
                        PythonTuple tup = list[i] as PythonTuple;
                        if (tup != null && tup.Count > 1)
                        {
                            string s = tup[0].ToString();
                            if (!s.StartsWith("_"))
                            {
                                object item = tup[1];
                                // Submodules are held back, nested namespaces and Python types are
                                // skipped, functions get image 4, and other values get image 3.
                                if (item is IronPython.Runtime.PythonModule)
                                    submodules.Add(s);
                                else if (!(item is NamespaceTracker) && !(item is PythonType))
                                {
                                    int img = 3;
                                    if( item is PythonFunction || item is BuiltinFunction)
                                      img = 4;
                                    names.Add(s);
                                    images.Add(img);
                                }
                            }
                        }
                    }
                    // Submodules are listed only when nothing else passed the filter.
                    if (names.Count == 0 && submodules.Count > 0)
                    {
                        // if there are only modules in the module, show them
                        for (int i = 0; i < submodules.Count; i++)
                        {
                            names.Add(submodules[i]);
                            images.Add(3);
                        }
                    }

                    rc = names.Count > 0;
                }
                else if (nstracker != null)
                {
                    var etor = nstracker.GetEnumerator();
                    while (etor.MoveNext())
                    {
                        var entry = etor.Current;

                        int img = 3;
                        // In a namespace, nested enum types get image 5, sub-namespaces get image
                        // 2, and all other entries get image 3.
                        if (entry.Value is NestedTypeTracker)
                        {
                            NestedTypeTracker nt = (NestedTypeTracker)entry.Value;
                            if (nt.Type.IsEnum)
                                img = 5;
                        }
                        else if (entry.Value is NamespaceTracker)
                        {
                            img = 2;
                        }

                        names.Add(entry.Key);
                        images.Add(img);
                    }
                    rc = names.Count > 0;
                }
                else
                {
                    PythonType pytype = eval_result as PythonType;
                    bool enum_found = false;
                    if (pytype != null)
                    {
                        Type clrType = pytype.__clrtype__();
                        // A .NET enum type lists its member names with image 10, and dir() is not
                        // consulted.
                        if (clrType.IsEnum)
                        {
                            string[] list = Enum.GetNames(clrType);
                            enum_found = true;
                            for (int i = 0; i < list.Length; i++)
                            {
                                names.Add(list[i]);
                                images.Add(10);
                            }
                        }
                    }
                    if (!enum_found)
                    {
                        // Otherwise every dir() name without a leading underscore is listed. Its
                        // type() is evaluated to pick an icon, and members whose type() raises an
                        // exception are left out.
                        object eval_result1 = m_intellisense_scope.EvaluateExpression("dir(" + evalItem + ")");
                        PythonList pylist = eval_result1 as PythonList;
                        if (pylist != null)
                        {
                            for (int i = 0; i < pylist.Count; i++)
                            {
                                string s = pylist[i].ToString();
                                if (!s.StartsWith("_"))
                                {
                                    try
                                    {
                                        string te = "type(" + evalItem + "." + s + ")";
                                        eval_result1 = m_intellisense_scope.EvaluateExpression(te);
                                    }
                                    catch(Exception)
                                    {
                                        continue;
                                    }
                                    pytype = eval_result1 as PythonType;

                                    // default to method
                                    int img = 10;
                                    if (pytype != null)
                                    {
                                        TypeTracker ttracker = pytype;
                                        NestedTypeTracker tnst = ttracker as NestedTypeTracker;
                                        if (tnst != null)
                                        {
                                            Type t = tnst.Type;
                                            // Events get image 9, builtin methods and functions
                                            // get image 4, and other nested types get image 8;
                                            // when the type is not a nested type tracker, the
                                            // image stays 10.
                                            if (t == typeof(ReflectedEvent) || t == typeof(ReflectedEvent.BoundEvent))
                                                img = 9;
                                            else if (t == typeof(BuiltinMethodDescriptor) || t == typeof(BuiltinFunction))
                                                img = 4;
                                            else
                                                img = 8;
                                        }
                                    }
                                    names.Add(s);
                                    images.Add(img);
                                }
                            }
                        }
                    }
                    // rc is set only at the end of each branch, so an exception anywhere returns
                    // false, though names may already hold partial entries.
                    rc = names.Count > 0;
                }
            }
            catch (Exception) { }
            finally
            {
                if (changeDir)
                {
                    // Errors while restoring are swallowed, so the result computed above is still
                    // returned.
                    try { Directory.SetCurrentDirectory(cwd); }
                    catch (Exception) { }
                }
            }
            return rc;
        }

        /// <summary>
        /// One buffer shared by all EvaluateHelp calls; each call clears it before use.
        /// </summary>
        readonly StringBuilder m_sb = new StringBuilder();
        void LocalStringCallback(string text)
        {
            m_sb.Append(text);
        }

        public string EvaluateHelp(string statements, string evalItem)
        {
            string rc = null;

            Cursor save_cursor = Cursor.Current;
            // The previous output target is saved and restored in finally, so later prints go back
            // to the editor even if help() throws.
            Action<string> oldOutput = m_intellisense_scope.Output;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                m_sb.Length = 0;
                m_intellisense_scope.Output = LocalStringCallback;

                // Only the text that help() prints is kept; the expression's own value is
                // discarded, and an exception leaves the return value null.
                m_intellisense_scope.EvaluateExpression(statements, "help(" + evalItem + ")");
                rc = m_sb.ToString();
            }
            catch (Exception) { }
            finally
            {
                Cursor.Current = save_cursor;
                m_intellisense_scope.Output = oldOutput;
            }
            return rc;
        }
        #endregion
    }
}
