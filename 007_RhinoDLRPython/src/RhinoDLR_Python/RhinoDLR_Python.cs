/*
 * Builds browsable trees of ModuleItem nodes for a package, one variant each for Python packages
 * imported through a script scope, Python modules walked through their __all__ or dir() listing,
 * the exported types of a .NET assembly, and the Python builtin functions. Every Build returns at
 * once while IsBuilding, otherwise sets State to Building, fills m_items with items keyed by their
 * dotted path and links each to its parent through AddItem or Root.Add, then sets State to Built.
 * Doc later looks an item up by that same path and fetches its text on first request, caching it
 * in item.Doc so later calls return it unchanged. ModuleItemAddedEventArgs pairs a package with
 * one of its items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using IronPython.Runtime;
using RhinoPython;
using Rhino.Runtime;
using Rhino;

namespace RhinoDLR_Python
{
  class RhinoScriptPackage : Package
  {
    /// <summary>
    /// Created on the first call to GetPackageScope and then shared by Build and Doc, so the root
    /// package is imported into it only once.
    /// </summary>
    PythonScriptScope m_scope;

    public RhinoScriptPackage(string name, string root)
      : base(name)
    {
      Root = new ModuleItem { Name = root, Path = root, Type = ModuleItemType.Package };
    }

    /// <summary>
    /// Lazily builds the scope with output discarded and the plug-in search paths applied before
    /// the import, because the import must resolve against those paths.
    /// </summary>
    PythonScriptScope GetPackageScope()
    {
      if (m_scope is null)
      {
        m_scope = new PythonScriptScope();
        m_scope.Output = null;
        m_scope.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
        m_scope.ExecuteScript("import " + Root.Path);
      }
      return m_scope;
    }

    public override string Doc(string moduleName)
    {
      if (!m_items.TryGetValue(moduleName, out ModuleItem item))
      {
        return null;
      }
      if (string.IsNullOrEmpty(item.Doc))
      {
        // Module items are skipped below, so their Doc stays empty and this lookup repeats on each
        // call for them.
        var scope = GetPackageScope();
        if (scope is not null && item.Type != ModuleItemType.Module)
        {
          string get_doc = $"getattr({item.Path},'__doc__')";
          try
          {
            // Evaluates e.g. getattr(pkg.mod.func,'__doc__') against the scope where the root was
            // imported.
            object n = scope.EvaluateExpression(get_doc);
            if (n != null)
            {
              // cleanup doc for display purposes and tooltips.
              string doc = n.ToString().Trim();
              // Removes each CRLF that is followed by a seven-space indent, joining wrapped doc
              // lines into one.
              doc = doc.Replace("\r\n       ", "");
              item.Doc = doc;
            }
          }
          catch (Exception ex)
          {
            // Storing the error text makes Doc non-empty, so a failing lookup is not retried on
            // later calls.
            item.Doc = "error: " + ex.Message;
          }
        }
      }
      return item.Doc;
    }

    void BuildFunction(PythonFunction func, ModuleItem parent)
    {
      // Path is the parent's dotted path plus the function name, e.g. "pkg.mod" and "f" give
      // "pkg.mod.f", which is also the m_items key Doc uses.
      string path = $"{parent.Path}.{func.__name__}";
      var item = new ModuleItem
      {
        Name = func.__name__,
        Path = path,
        Type = ModuleItemType.Function,
        Parent = parent,
        Package = this
      };
      m_items[path] = item;
      AddItem(parent, item);
    }

    void BuildProperty(string name, ModuleItem parent)
    {
      string path = $"{parent.Path}.{name}";
      var item = new ModuleItem
      {
        Name = name,
        Path = path,
        Type = ModuleItemType.Property,
        Parent = parent,
        Package = this
      };
      m_items[path] = item;
      AddItem(parent, item);
    }

    /// <summary>
    /// Adds a Module item under root, then one Function child per function in the module's
    /// dictionary; returns how many functions were added, not counting properties.
    /// </summary>
    int BuildModule(string name, IronPython.Runtime.PythonModule module, ModuleItem root)
    {
      int count = 0;
      string path = $"{root.Path}.{name}";
      // always create pythonmodules as files for now            
      var item = new ModuleItem
      {
        Name = name,
        Path = path,
        Type = ModuleItemType.Module,
        Parent = root,
        Package = this
      };
      m_items[path] = item;
      AddItem(root, item);

      bool is_scriptcontext = name.Equals("scriptcontext", StringComparison.Ordinal);

      // build list of classes
      foreach (var p in module.Get__dict__())
      {
        string cname = p.Key.ToString();
        // Skips generated names containing angle brackets and dunder names such as __doc__ or
        // __file__.
        if (cname.Contains("<") || cname.Contains(">"))
          continue;
        if (cname.StartsWith("__"))
          continue;

        if (p.Value is PythonFunction func)
        {
          BuildFunction(func, item);
          count++;
        }
        else if (is_scriptcontext)
        {
          BuildProperty(cname, item);
        }
      }
      return count;
    }

    public override void Build()
    {
      if (IsBuilding)
        return;
      int count = 0;
      State = ModuleState.Building;
      try
      {
        var scope = GetPackageScope();
        // The root was imported by GetPackageScope, so its name is a variable in the scope holding
        // the module object.
        object obj = scope.GetVariable(Root.Path);
        if (obj is IronPython.Runtime.PythonModule module)
        {
          bool is__init__ = false;
          // A __file__ ending in __init__.py marks the root as a package directory; only then are
          // its submodules expanded.
          if (module.Get__dict__().ContainsKey("__file__"))
          {
            string initpath = module.Get__dict__()["__file__"].ToString();
            is__init__ = initpath.EndsWith("__init__.py", StringComparison.Ordinal);
          }
          foreach (var p in module.Get__dict__())
          {
            if (p.Key.ToString().StartsWith("__", StringComparison.Ordinal))
              continue;

            if (p.Value is IronPython.Runtime.PythonModule submodule)
            {
              string name = p.Key.ToString();
              // A submodule named scriptcontext is never expanded here.
              if (name.Equals("scriptcontext", StringComparison.Ordinal))
                continue;

              if (is__init__)
              {
                count += BuildModule(name, submodule, Root);
              }
            }
            else if (p.Value is PythonFunction func)
            {
              BuildFunction(func, Root);
              count++;
            }
            else
            {
              // Other values become properties only when the root itself is scriptcontext; count
              // is incremented either way.
              if (Root.Path.Equals("scriptcontext", StringComparison.Ordinal))
                BuildProperty(p.Key.ToString(), Root);
              count++;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Errors are reported, and the code still falls through to mark the package Built with
        // whatever items were added.
        HostUtils.ExceptionReport(ex);
      }
      State = ModuleState.Built;
    }
  }

  class PythonModule : Package
  {
    /// <summary>
    /// One scope shared by every import and evaluation in this class, so modules imported while
    /// classifying stay available to later expressions and to Doc.
    /// </summary>
    readonly PythonScriptScope m_scope = new PythonScriptScope();

    public PythonModule(string name, string root)
      : base(name)
    {
      var n = new ModuleItem
      {
        Name = root,
        Path = root,
        Type = ModuleItemType.Package
      };

      // We don't want these scopes print output messages
      m_scope.Output = null;

      // Customize search paths before executing anything in script scope
      m_scope.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);

      Root = n;
    }

    public override string Doc(string moduleName)
    {
      if (!m_items.TryGetValue(moduleName, out ModuleItem item))
      {
        return null;
      }

      if (!string.IsNullOrEmpty(item.Doc))
        return item.Doc;

      // evaluate doc "name.__doc__" and store to doc string
      string s = $"getattr({item.Path},'__doc__')";
      // Runs outside any try, so an evaluation error reaches the caller; a null result leaves Doc
      // empty and the lookup repeats next time.
      object temp = m_scope.EvaluateExpression(s);
      if (temp != null)
      {
        // cleanup doc for display purposes and tooltips.
        string doc = temp.ToString().Trim();
        doc = doc.Replace("\r\n       ", "");
        item.Doc = doc;
      }
      return item.Doc;
    }

    /// <summary>
    /// Classifies a dotted name by its Python type: modules become Module or Package depending on
    /// whether they define __all__, functions become Function, CLR enums become Enum, and anything
    /// else is Unknown.
    /// </summary>
    ModuleItemType GetModuleItemType(string moduleName)
    {
      bool is_module_import_ok = false;
      try
      {
        m_scope.ExecuteScript("import " + moduleName);
      }
      catch (Exception)
      {
        // The flag is set when the import throws; names such as "mod.func" cannot be imported, but
        // mod is already in the scope, so type() below still resolves them.
        is_module_import_ok = true;
      }

      string type_str = $"type({moduleName})";
      object type_result = m_scope.EvaluateExpression(type_str);
      var t = (IronPython.Runtime.Types.PythonType)type_result;
      var t1 = t.__clrtype__();
      if (t1 == typeof(IronPython.Runtime.PythonModule))
      {
        // A name whose type is module yet whose import threw is treated as a failed import and
        // reported as Unknown.
        if (is_module_import_ok)
        {
          // import error
          return ModuleItemType.Unknown;
        }

        type_str = $"\"__all__\" in {moduleName}.__dict__";
        type_result = m_scope.EvaluateExpression(type_str);
        bool result = (bool)type_result;
        if (!result)
          return ModuleItemType.Module;
        return ModuleItemType.Package;
      }

      if (t1 == typeof(PythonFunction))
      {
        return ModuleItemType.Function;
      }

      if (t1.IsEnum)
      {
        return ModuleItemType.Enum;
      }

      return ModuleItemType.Unknown;
    }

    /// <summary>
    /// Recursively walks Package and Module items depth first, adding one child per classifiable
    /// name and expanding each child in turn; other item types return immediately.
    /// </summary>
    void ExpandModuleItem(ModuleItem item)
    {
      if (item.Type != ModuleItemType.Package && item.Type != ModuleItemType.Module)
        return;

      // gets access to a module
      try
      {
        string module_name = item.Path;            

        // import current module, and obtain its type. Check if it is a module - type must be "type module".
        string type_str = $"import {module_name}";
        // The import statement and the type(...) expression are given in one call, and the result
        // is cast to PythonType.
        object module_import_result = m_scope.EvaluateExpression(type_str, $"type({module_name})");
        var t = (IronPython.Runtime.Types.PythonType)module_import_result;
        var t1 = t.__clrtype__();
        if (t1 != typeof(IronPython.Runtime.PythonModule))
        {
          return;
        }

        type_str = $"\"__all__\" in {module_name}.__dict__";
        module_import_result = m_scope.EvaluateExpression(type_str);
        bool result = (bool)module_import_result;
        // A module's __all__ listing is preferred when present; otherwise dir() lists every
        // attribute.
        if (result)
          type_str = $"{module_name}.__all__";
        else
          type_str = $"dir({module_name})";

        module_import_result = m_scope.EvaluateExpression(type_str);
        // If the listing is not a PythonList, no children are added.
        var content_list = module_import_result as PythonList;
        if (content_list != null)
        {
          for (int j = 0; j < content_list.Count; j++)
          {
            string name_str = content_list[j].ToString();
            if (name_str.Contains("<") || name_str.Contains(">"))
              continue;

            if (name_str.StartsWith("__"))
              continue;

            string full_name = $"{module_name}.{name_str}";
            var module_type = GetModuleItemType(full_name);
            // Unknown names, including failed submodule imports, are left out of the tree.
            if (module_type == ModuleItemType.Unknown)
              continue;

            var child = new ModuleItem
            {
              Name = name_str,
              Path = full_name,
              Type = module_type,
              Parent = item,
              Package = this
            };
            m_items[full_name] = child;
            AddItem(item, child);
            // Recursion stops on non-module children, since ExpandModuleItem returns early for
            // them.
            ExpandModuleItem(child);
          }
        }
      }
      catch (Exception ex)
      {
        // An exception ends expansion of this item only; children added before it stay in m_items.
        HostUtils.ExceptionReport(ex);
      }
    }

    public override void Build()
    {
      if (IsBuilding)
        return;
      State = ModuleState.Building;
      ExpandModuleItem(Root);
      State = ModuleState.Built;
    }
  }

  class DotNetModule : Package
  {
    /// <summary>
    /// Unlike the other scopes, no search paths are set on this one.
    /// </summary>
    readonly PythonScriptScope m_scope = new PythonScriptScope();
    readonly System.Reflection.Assembly m_asm;

    public DotNetModule(string name, string root, System.Reflection.Assembly assembly)
      : base(name)
    {
      var n = new ModuleItem
      {
        Name = root,
        Path = root,
        Type = ModuleItemType.Package
      };
      Root = n;

      // We don't want these scopes print output messages
      m_scope.Output = null;

      m_asm = assembly;
    }

    public override string Doc(string moduleName)
    {
      if (!m_items.TryGetValue(moduleName, out ModuleItem child))
      {
        return null;
      }

      if (!string.IsNullOrEmpty(child.Doc))
        return child.Doc;

      // evaluate doc "name.__doc__" and store to doc string
      try
      {
        // Needs to import the package and module    
        string import = child.BuildImportStatement();
        // The import statement from the item is executed first so that its dotted path resolves in
        // the expression below.
        m_scope.ExecuteScript(import);

        string s = $"getattr({child.Path},'__doc__')";
        bool isproperty = false;
        if (child.Type == ModuleItemType.Property)
        {
          string propertypath = child.Path;
          // A property is read from its declaring type's __dict__ rather than through getattr;
          // e.g. "NS.T.X" becomes NS.T.__dict__['X'].__doc__.
          s = $"{propertypath.Substring(0, propertypath.LastIndexOf('.'))}.__dict__['{propertypath.Substring(propertypath.LastIndexOf('.') + 1)}'].__doc__";
          isproperty = true;
        }

        object temp = m_scope.EvaluateExpression(s);
        if (temp != null)
        {
          // cleanup doc for display purposes and tooltips.
          string doc = temp.ToString().Trim();
          doc = doc.Replace("\r\n       ", "");
          if (isproperty)
          {
            // Property docs then have runs of six and of four spaces turned into line breaks.
            doc = doc.Replace("      ", "\n");
            doc = doc.Replace("    ", "\n");
          }
          child.Doc = doc;
        }
      }
      catch
      { }
      return child.Doc;
    }

    public override void Build()
    {
      // Without an assembly nothing is built and State is not changed.
      if (IsBuilding || m_asm is null)
        return;

      State = ModuleState.Building;
      var types = m_asm.GetExportedTypes();
      foreach (var type in types)
      {
        string full_name = type.FullName;
        string type_namespace = type.Namespace;
        // Types in the global namespace are skipped, so every item hangs under a namespace node.
        if (string.IsNullOrEmpty(type_namespace) || string.IsNullOrEmpty(full_name))
          continue;
        if (m_items.ContainsKey(full_name))
          continue;

        ModuleItem namespace_item;
        // Namespace nodes are created once per distinct namespace and attached directly to Root.
        if (m_items.ContainsKey(type_namespace))
        {
          namespace_item = m_items[type_namespace];
        }
        else
        {
          namespace_item = new ModuleItem
          {
            Name = type.Namespace,
            Path = type.Namespace,
            Type = ModuleItemType.Package,
            Package = this
          };
          m_items[type_namespace] = namespace_item;
          Root.Add(namespace_item);
        }

        // The item path is namespace plus the type's simple name, e.g. "NS" and "T" give "NS.T".
        var item = new ModuleItem
        {
          Name = type.Name,
          Path = $"{namespace_item.Path}.{type.Name}",
          Type = ModuleItemType.Module
        };
        if (type.IsEnum)
          item.Type = ModuleItemType.Enum;
        item.Parent = namespace_item;
        item.Package = this;
        AddItem(namespace_item, item);
        m_items[item.Path] = item;

        if (type.IsEnum)
        {
          // Enum items get their doc built here from the value names; e.g. values A and B give
          // "Values for enum NS.E" followed by the lines "  A" and "  B".
          var sb = new StringBuilder();
          sb.AppendLine("Values for enum " + type);
          string[] names = Enum.GetNames(type);
          for (int i = 0; i < names.Length; i++)
          {
            sb.AppendLine("  " + names[i]);
          }
          item.Doc = sb.ToString();
          continue;
        }

        var methods = type.GetMethods(System.Reflection.BindingFlags.Public |
                                      System.Reflection.BindingFlags.Static |
                                      System.Reflection.BindingFlags.Instance);
        foreach (var method in methods)
        {
          string method_name = method.Name;
          if (method_name == "ToString" ||
              method_name == "Equals" ||
              method_name == "GetHashCode" ||
              method_name == "ReferenceEquals" ||
              method_name == "GetType")
            continue;

          // get_/set_ and add_/remove_ prefixes are stripped, so a getter and setter, or an adder
          // and remover, share one path and only the first one creates an item.
          bool isproperty = method_name.StartsWith("get_") || method_name.StartsWith("set_");
          bool isevent = false;
          if (isproperty)
          {
            method_name = method_name.Substring(4);
          }
          else if (method_name.StartsWith("add_"))
          {
            method_name = method_name.Substring(4);
            isevent = true;
          }
          else if (method_name.StartsWith("remove_"))
          {
            method_name = method_name.Substring("remove_".Length);
            isevent = true;
          }

          string metod_id = $"{item.Path}.{method_name}";
          // This check also collapses overloads of a method into a single Function item.
          if (m_items.ContainsKey(metod_id))
            continue;

          var method_item = new ModuleItem
          {
            Name = method_name,
            Path = metod_id,
          };
          if (isproperty)
            method_item.Type = ModuleItemType.Property;
          else if (isevent)
            method_item.Type = ModuleItemType.Event;
          else
            method_item.Type = ModuleItemType.Function;

          method_item.Parent = item;
          method_item.Package = this;
          m_items[metod_id] = method_item;
          AddItem(item, method_item);
        }
      }
      State = ModuleState.Built;
    }
  }

  class BuiltInPythonModule : Package
  {
    public BuiltInPythonModule()
      : base("<python>")
    {
      var n = new ModuleItem
      {
        Name = "__builtins__",
        Path = "__builtins__",
        Type = ModuleItemType.Package
      };
      Root = n;
    }

    public override string Doc(string moduleName)
    {
      if (!m_items.TryGetValue(moduleName, out ModuleItem item))
      {
        return null;
      }
      if (!string.IsNullOrEmpty(item.Doc))
        return item.Doc;

      // The builtin module's scope supplies the live object, and only BuiltinFunction values
      // contribute their __doc__; other values get an empty prefix.
      Microsoft.Scripting.Hosting.ScriptScope scope = IronPython.Hosting.Python.GetBuiltinModule(Host.Engine);
      object item_object = scope.GetVariable(item.Name);
      string doc = "";
      if (item_object is IronPython.Runtime.Types.BuiltinFunction func)
      {
        doc = func.__doc__;
      }
      // A pointer to the online function reference, keyed by the item name, is appended, so the
      // cached Doc is never empty after this call.
      string s = doc +
          string.Format("\n\nmore help on {0} can be found at:\n{1}{0}",
                        item.Name,
                        "http://docs.python.org/library/functions.html#");
      item.Doc = s;
      return item.Doc;
    }

    public override void Build()
    {
      if (IsBuilding)
        return;
      State = ModuleState.Building;
      Microsoft.Scripting.Hosting.ScriptScope scope = IronPython.Hosting.Python.GetBuiltinModule(Host.Engine);
      // Only builtin functions are added as items, each as "__builtins__.name" directly under
      // Root.
      var items = scope.GetItems();
      foreach (var p in items)
      {
        object value = p.Value;
        if (value is IronPython.Runtime.Types.BuiltinFunction)
        {
          string name = $"{Root.Name}.{p.Key}";
          var item = new ModuleItem
          {
            Name = p.Key,
            Path = name,
            Type = ModuleItemType.Function,
            Parent = Root,
            Package = this
          };
          m_items[name] = item;
          AddItem(Root, item);
        }
      }
      State = ModuleState.Built;
    }
  }

  class ModuleItemAddedEventArgs : EventArgs
  {
    readonly Package m_package;
    readonly ModuleItem m_item;
    public ModuleItemAddedEventArgs(Package pkg, ModuleItem item)
    {
      m_package = pkg;
      m_item = item;
    }
    public ModuleItem Item => m_item;
    public Package Package => m_package;
  }
}
