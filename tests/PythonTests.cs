/*
 * Drives the Python plug-in through its commands, editor, library browser, code completion,
 * debugger, console and options dialog. Most tests first call PlugIn, then MainWindow to make a
 * visible form the RhinoApp.MainForm, and end with CloseHost. Run measures RhinoApp.CommandHistory
 * before and after a macro, so it returns only what that macro wrote. Pump keeps window messages
 * flowing while it polls. Private members of the editor are reached by reflection, and dialogs are
 * answered through Ui.WhileShown while the action that opens them runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using Rhino;
using RhinoDLR_Python;
using RhinoDLR_Python.Controls;
using ScriptEditor.Controls;
using ScriptEditor.Forms;
using ScriptEditor.Model;
using Xunit;

namespace Tests
{
  public class PythonTests
  {
    /// <summary>
    /// Cached across tests, so the plug-in and its two commands are built once per process however
    /// many tests call PlugIn.
    /// </summary>
    static IronPythonPlugIn s_plugin;

    /// <summary>As the host loads the plug-in: the plug-in object and its command.</summary>
    static IronPythonPlugIn PlugIn()
    {
      if (s_plugin == null)
      {
        s_plugin = new IronPythonPlugIn();
        new EditPythonScriptCommand();
        new PythonConsoleCommand();
      }
      return s_plugin;
    }

    static Form MainWindow()
    {
      var main = new Form { Text = "Host " + Guid.NewGuid() };
      main.Show();
      RhinoApp.MainForm = main;
      return main;
    }

    static void Pump(Func<bool> until, int seconds = 30)
    {
      // Stops as soon as until() is true or the time runs out, so callers assert the condition
      // again afterwards. Each pass handles pending messages and then sleeps 20 ms.
      for (DateTime end = DateTime.Now.AddSeconds(seconds); !until() && DateTime.Now < end; System.Threading.Thread.Sleep(20))
        Application.DoEvents();
    }

    static string Script(string text)
    {
      // A GUID in the name keeps each script file separate inside the shared temp folder.
      string file = Path.Combine(Path.GetTempPath(), "py-" + Guid.NewGuid().ToString("N") + ".py");
      File.WriteAllText(file, text);
      return file;
    }

    /// <summary>Runs the macro and returns what it wrote to the command line.</summary>
    static string Run(string macro)
    {
      // Only the history text added after this offset belongs to this macro.
      int start = RhinoApp.CommandHistory.Length;
      Assert.True(RhinoApp.RunScript(macro, false));
      return RhinoApp.CommandHistory.Substring(start);
    }

    [Fact]
    public void ScriptedRunPrintsReportsErrorsAndExits()
    {
      int completed = 0;
      PlugIn().CommandComplete += (s, e) => completed++;
      Form main = MainWindow();
      string file = Script("import scriptcontext\nprint('sum', 2 + 3, scriptcontext.doc is not None)\n");
      // The path is quoted so a temp path with spaces stays one argument.
      Assert.Contains("sum 5 True", Run("-_EditPythonScript \"" + file + "\""));
      // A quoted argument that is not a file path is run as script text, which prints SCRIPTED.
      Assert.Contains("SCRIPTED", Run("-_EditPythonScript Debugging=Off \"print('scripted'.upper())\""));
      // Both runs raised CommandComplete once each, so the count is 2.
      Assert.Equal(2, completed);

      // An error is shown in the exception window (no editor is open) and the command completes.
      Run("-_EditPythonScript \"raise ValueError('broken script')\"");
      // With no editor open, the error goes to the exception window, whose text box must name the
      // error.
      Form error = Application.OpenForms.Cast<Form>().Single(f => f.GetType().FullName == "RhinoSplash.ExceptionForm");
      Assert.Contains("broken script", Ui.Find<TextBox>(error, t => true).Text);
      error.Close();
      Assert.Equal(3, completed);

      Run("-_EditPythonScript \"import sys; sys.exit(0)\"");
      // sys.exit closes the main window, and the test pumps messages for up to 5 seconds until it
      // is disposed.
      Pump(() => main.IsDisposed, 5);
      Assert.True(main.IsDisposed);
    }

    static TreeNode Node(TreeNodeCollection nodes, params string[] path)
    {
      // Walks the tree one path element per level, matching node text. Single throws if a level
      // has no such node or more than one.
      TreeNode node = nodes.Cast<TreeNode>().Single(n => n.Text == path[0]);
      return path.Length == 1 ? node : Node(node.Nodes, path.Skip(1).ToArray());
    }

    [Fact]
    public void LibraryBrowserBuildsThePackagesAndShowsHelp()
    {
      PlugIn();
      using (var form = new Form())
      {
        var browser = new LibraryBrowserCtrl { Dock = DockStyle.Fill };
        string help = null;
        browser.PostHelpString += text => help = text;
        form.Controls.Add(browser);
        form.Show();
        TreeView tree = Ui.Find<TreeView>(browser, t => true);
        Assert.Equal(new[] { "<python>", "rhinoscriptsyntax", "scriptcontext", "Rhino" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
        foreach (TreeNode top in tree.Nodes)
          top.Expand();
        // Each top node first shows a "Loading" child, so the test pumps for up to 60 seconds
        // until every top node has a real first child.
        Pump(() => tree.Nodes.Cast<TreeNode>().All(n => n.Nodes.Count > 0 && !n.Nodes[0].Text.StartsWith("Loading")), 60);

        // Selecting a node raises PostHelpString, which the handler above copies into help.
        tree.SelectedNode = Node(tree.Nodes, "<python>", "abs");
        Assert.Contains("docs.python.org/library/functions.html#abs", help);
        tree.SelectedNode = Node(tree.Nodes, "rhinoscriptsyntax", "utility", "Prompt");
        Assert.Equal("Writes a message to the command line.", help);
        Assert.NotNull(Node(tree.Nodes, "rhinoscriptsyntax", "application", "Command"));
        // The names are sorted because the tree order of scriptcontext's members is not the point
        // of the check.
        Assert.Equal(new[] { "doc", "sticky" }, Node(tree.Nodes, "scriptcontext").Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n));
        tree.SelectedNode = Node(tree.Nodes, "Rhino", "Rhino.Commands", "Result");
        Assert.StartsWith("Values for enum Rhino.Commands.Result", help);
        Assert.NotNull(Node(tree.Nodes, "Rhino", "Rhino", "RhinoApp", "RunScript"));
      }
    }

    [Fact]
    public void IntellisenseListsModulesItemsAndMembers()
    {
      PlugIn();
      var intellisense = new Intellisense();
      Assert.Contains("rhinoscriptsyntax", intellisense.GetModuleList());
      Assert.Contains("math", intellisense.GetModuleList());
      Assert.Contains("Prompt", intellisense.GetModuleItems("rhinoscriptsyntax"));
      // An unknown module gives null rather than an empty list.
      Assert.Null(intellisense.GetModuleItems("no_such_module"));
      // The lower-case "prompt" is accepted, so the lookup ignores case.
      Assert.True(intellisense.IsRhinoScriptSyntaxFunction("prompt"));

      List<string> names;
      List<int> images;
      // The first argument is code that runs first; the second is the expression whose members
      // come back in names.
      Assert.True(intellisense.Evaluate("import System", "System.IO", out names, out images));
      Assert.Contains("Path", names);
      Assert.True(intellisense.Evaluate("import Rhino", "Rhino.Commands.Result", out names, out images));
      Assert.Contains("Success", names);
      // Every member of the enum carries the image index 10.
      Assert.All(images, i => Assert.Equal(10, i));
      Assert.True(intellisense.Evaluate("word = 'abc'", "word", out names, out images));
      Assert.Contains("upper", names);
      // An expression that names nothing defined gives false.
      Assert.False(intellisense.Evaluate("", "undefined_thing", out names, out images));

      Assert.Contains("Writes a message to the command line.", intellisense.EvaluateHelp("import rhinoscriptsyntax", "rhinoscriptsyntax.Prompt"));
    }
  
    /// <summary>As the host runs the command typed at its command line: interactively.</summary>
    static ScriptForm Interactive()
    {
      PlugIn();
      // Runs the command in interactive mode and expects exactly one visible editor form
      // afterwards.
      Assert.Equal(Rhino.Commands.Result.Success, Rhino.Commands.Command.Find("EditPythonScript").Run(RhinoDoc.ActiveDoc, Rhino.Commands.RunMode.Interactive));
      return Application.OpenForms.OfType<ScriptForm>().Single(f => f.Visible);
    }

    static void Menu(Form form, string top, string item)
    {
      var menu = (ToolStripMenuItem)form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == top);
      menu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
    }

    /// <summary>A shortcut key pressed in the editor's text.</summary>
    static void Shortcut(ScriptForm editor, Keys keys)
    {
      TextArea area = Page(editor).ActiveTextAreaControl.TextArea;
      // ProcessCmdKey is protected, so it is called by reflection with a message aimed at the text
      // area's handle.
      var msg = new Message { HWnd = area.Handle, Msg = 0x100, WParam = (IntPtr)(int)keys };
      typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(area, new object[] { msg, keys });
    }

    static void Answer(Func<Form, bool> dialog, Action<Form> act, Action show)
    {
      // WhileShown takes a function, so show is wrapped to return 0.
      Ui.WhileShown(dialog, act, () => { show(); return 0; });
    }

    static void SaveAs(Form dialog, string file)
    {
      // The file-name box is the one combo box with the DropDown style, and the Save button is
      // matched with its ampersand removed.
      Ui.Find<ComboBox>(dialog, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
      Ui.Find<Button>(dialog, b => b.Text.Replace("&", "") == "Save").PerformClick();
    }

    static string Output(ScriptForm editor, string pane = "m_output")
    {
      // The output pane is a private field of ScriptForm; pane lets a caller read another text box
      // field by name.
      return ((TextBox)typeof(ScriptForm).GetField(pane, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor)).Text;
    }

    static EditorTabPage Page(ScriptForm editor)
    {
      return Ui.Find<FileTabControl>(editor, t => true).SelectedTab;
    }

    /// <summary>Closes the editor, its scripts unmodified, and the host.</summary>
    static void CloseHost(Form main)
    {
      // Clearing Modified first stops the editors from asking to save while they close, which
      // would block the test.
      foreach (ScriptDocument doc in Documents.OpenDocuments)
        doc.Modified = false;
      foreach (ScriptForm editor in Application.OpenForms.OfType<ScriptForm>().ToArray())
        editor.Close();
      main.Close();
      Pump(() => main.IsDisposed, 5);
    }

    [Fact]
    public void EditorOpensOverTheMainWindowAndComesBack()
    {
      Form main = MainWindow();
      ScriptForm editor = Interactive();
      // The editor's owner is the window just set as MainForm.
      Assert.Equal(main.Text, editor.Owner.Text);
      Assert.Equal(1, Documents.DocumentCount);
      editor.Hide();
      // A hidden editor is shown again by the command, while a closed one is replaced by a new
      // form.
      Assert.Same(editor, Interactive());
      editor.Close();
      Assert.NotSame(editor, Interactive());
      CloseHost(main);
    }

    [Fact]
    public void ScriptsAreCreatedSavedClosedAndReopenedFromTheRecentFiles()
    {
      Form main = MainWindow();
      ScriptForm editor = Interactive();
      string folder = Path.Combine(Path.GetTempPath(), "scripts-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      string first = Path.Combine(folder, "first.py"), second = Path.Combine(folder, "second.py");

      // Accepting the New dialog adds a second document, which becomes active and is shown on the
      // selected tab.
      Answer(f => f is FileNewForm, f => ((Button)f.AcceptButton).PerformClick(), () => Menu(editor, "File", "New"));
      Assert.Equal(2, Documents.DocumentCount);
      ScriptDocument doc = Documents.ActiveDocument;
      Assert.Equal(doc.Id, Page(editor).DocumentId);
      Page(editor).ActiveTextAreaControl.TextArea.InsertString("print('saved')\n");
      Assert.True(doc.Modified);

      // Saving a script that has no path opens the save dialog, found by a type name containing
      // CommonDialog.
      Answer(f => f.GetType().FullName.Contains("CommonDialog"), f => SaveAs(f, first), () => Menu(editor, "File", "Save"));
      Assert.Equal(first, doc.FullPath);
      Assert.Equal("first.py", doc.DisplayName);
      Assert.False(doc.Modified);
      Assert.Equal("print('saved')\n", File.ReadAllText(first));
      // Save As moves the document to the second file and leaves the first one on disk.
      Answer(f => f.GetType().FullName.Contains("CommonDialog"), f => SaveAs(f, second), () => Menu(editor, "File", "Save As..."));
      Assert.Equal(second, doc.FullPath);
      Assert.True(File.Exists(second));

      // Closing a modified script asks; "No" closes it unsaved.
      Page(editor).ActiveTextAreaControl.TextArea.InsertString("# not kept\n");
      // Answering "No" closes the script without saving. FindScript then gives Guid.Empty and the
      // file keeps its saved text.
      Answer(f => f.GetType().Name == "MessageBoxForm", f => Ui.Find<Button>(f, b => b.Text.Replace("&", "") == "No").PerformClick(), () => Menu(editor, "File", "Close"));
      Assert.Equal(Guid.Empty, Documents.FindScript(second));
      Assert.Equal(1, Documents.DocumentCount);
      Assert.Equal("print('saved')\n", File.ReadAllText(second));

      var file = (ToolStripMenuItem)editor.MainMenuStrip.Items[0];
      var recent = (ToolStripMenuItem)file.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Recent Files");
      // Both menus are opened so the recent list is built. Its first two items are skipped, and
      // the entries are numbered newest first, so second.py comes before first.py.
      file.ShowDropDown();
      recent.ShowDropDown();
      Assert.Equal(new[] { "1 second.py", "2 first.py" }, recent.DropDownItems.Cast<ToolStripItem>().Skip(2).Take(2).Select(i => i.Text));
      // Clicking the first numbered entry reopens second.py on the selected tab with its saved
      // text.
      recent.DropDownItems[2].PerformClick();
      file.HideDropDown();
      Assert.Equal(Documents.FindScript(second), Page(editor).DocumentId);
      Assert.Equal("print('saved')\n", Page(editor).Document.TextContent);
      CloseHost(main);
    }

    [Fact]
    public void RunWritesOutputAndErrorsToThePane()
    {
      Form main = MainWindow();
      ScriptForm editor = Interactive();
      Page(editor).Document.TextContent = "print('from the editor')\n";
      Shortcut(editor, Keys.F5);
      Assert.Contains("from the editor", Output(editor));
      Page(editor).Document.TextContent = "x = 1\nx / 0\n";
      Menu(editor, "Run", "Run");
      Assert.Contains("ZeroDivisionError", Output(editor));
      // The pane is cleared before each run, so the earlier output is gone.
      Assert.DoesNotContain("from the editor", Output(editor));
      CloseHost(main);
    }

    static void Key(TextArea area, char key)
    {
      // OnKeyPress is protected, so the typed key is delivered by reflection.
      typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(area, new object[] { new KeyPressEventArgs(key) });
    }

    /// <summary>Types the key that opens the completion list and picks the entry.</summary>
    static string[] Complete(TextArea area, char key, string pick)
    {
      Key(area, key);
      // Exactly one completion window must be open. ProcessKey('\n') inserts the selected entry.
      CodeCompletionWindow window = Application.OpenForms.OfType<CodeCompletionWindow>().Single();
      string[] offered = window.List.Items.Cast<string>().ToArray();
      window.List.SelectedItem = pick;
      window.ProcessKey('\n');
      return offered;
    }

    [Fact]
    public void EditorCompletesIndentsAndFolds()
    {
      Form main = MainWindow();
      ScriptForm editor = Interactive();
      TextArea area = Page(editor).ActiveTextAreaControl.TextArea;
      area.InsertString("import");
      // A space after "import" offers module names.
      Assert.Contains("rhinoscriptsyntax", Complete(area, ' ', "rhinoscriptsyntax"));
      area.InsertString(" as rs\nfrom rhinoscriptsyntax import");
      Assert.Contains("Command", Complete(area, ' ', "Prompt"));
      area.InsertString("\nrs");
      Assert.Contains("Prompt", Complete(area, '.', "Command"));
      // Each accepted entry is inserted at the caret with nothing else added.
      Assert.Equal("import rhinoscriptsyntax as rs\nfrom rhinoscriptsyntax import Prompt\nrs.Command", area.Document.TextContent);

      // Identifier keys narrow the list; another key inserts the choice and itself.
      area.InsertString("\nrs");
      Key(area, '.');
      CodeCompletionWindow window = Application.OpenForms.OfType<CodeCompletionWindow>().Single();
      // P narrows the list to Prompt, and '(' then inserts Prompt followed by the parenthesis.
      window.ProcessKey('P');
      Assert.Equal(new[] { "Prompt" }, window.List.Items.Cast<string>());
      window.ProcessKey('(');
      Assert.EndsWith("\nrs.Prompt(", area.Document.TextContent);

      area.Document.TextContent = "class C:";
      area.Caret.Position = new TextLocation(8, 0);
      // Enter after a line ending in a colon adds a line break and four spaces and leaves the
      // caret in column 4.
      typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(area, new object[] { new KeyEventArgs(Keys.Enter) });
      Assert.Equal("class C:\n    ", area.Document.TextContent);
      Assert.Equal(4, area.Caret.Column);
      area.InsertString("def f(self):\n        return 1\nx = C()\n");
      var folds = area.Document.FoldingManager.FoldMarker;
      Assert.Equal(new[] { "def f(self)::1-2", "class C::0-2" }, folds.Select(f => f.FoldText + ":" + f.StartLine + "-" + f.EndLine));
      CloseHost(main);
    }

    [Fact]
    public void TheHostsClosingAsksToSaveModifiedScripts()
    {
      Form main = MainWindow();
      ScriptForm editor = Interactive();
      Page(editor).Document.TextContent = "print('unsaved')";
      string[] listed = null;
      // Closing the main window with an unsaved new script must show this dialog listing
      // ~untitled.py.
      Answer(f => f is SaveModifiedFilesDialog, f =>
      {
        listed = Ui.Find<CheckedListBox>(f, l => true).Items.Cast<string>().ToArray();
        Ui.Find<Button>(f, b => b.Text == "Don't Save").PerformClick();
      }, () => main.Close());
      Assert.Equal(new[] { "~untitled.py" }, listed);
      Pump(() => main.IsDisposed, 5);
      Assert.True(main.IsDisposed);
      editor.Close();   // the same scripts: not asked again
      Assert.Equal(0, Documents.DocumentCount);
    }
  
    /// <summary>
    /// Runs the menu command while a timer answers each stop of the debugger as the user would:
    /// step(line, locals) names the button to click. A stop is taken once the debugger has asked at
    /// its prompt again since the last click (the dialog stays visible between stops). Returns the
    /// stops' lines.
    /// </summary>
    static List<int> WhileDebugging(Action run, Func<int, string[], string> step)
    {
      var lines = new List<int>();
      // Counts the debugger prompts in the whole history; each new stop adds one.
      Func<int> asked = () => System.Text.RegularExpressions.Regex.Matches(RhinoApp.CommandHistory, "<python debug>").Count;
      int answered = asked();
      var timer = new Timer { Interval = 100 };
      timer.Tick += (s, e) =>
      {
        DebuggerForm dialog = Application.OpenForms.OfType<DebuggerForm>().SingleOrDefault(f => f.Visible);
        int prompts = asked();
        // A tick does nothing until the dialog is visible and a new prompt has appeared since the
        // last click, so no stop is answered twice.
        if (dialog == null || prompts == answered)
          return;
        answered = prompts;
        var source = (TextEditorControl)typeof(DebuggerForm).GetField("m_text_editor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
        // The caret line starts at 0, so 1 is added to get the script's line number.
        int line = source.ActiveTextAreaControl.Caret.Line + 1;
        lines.Add(line);
        // Local names are sorted so comparisons do not depend on tree order.
        string[] locals = Ui.Find<TreeView>(dialog, t => true).Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n).ToArray();
        // After more than 20 stops the run is stopped whatever the step function returns, so a
        // script that never ends cannot hang the test.
        string button = lines.Count > 20 ? "m_tsbStop" : step(line, locals);
        // Stopped while the user acts, so the host's message pump runs dry and sees the keystroke.
        timer.Stop();
        Ui.Find<ToolStrip>(dialog, t => true).Items[button].PerformClick();
        timer.Start();
      };
      timer.Start();
      try
      {
        run();
      }
      finally
      {
        // The timer is disposed even when run throws, so it cannot keep clicking in later tests.
        timer.Dispose();
      }
      return lines;
    }

    [Fact]
    public void DebuggerStopsAtBreakpointsStepsContinuesAndStops()
    {
      Form main = MainWindow();
      ScriptForm editor = Interactive();
      EditorTabPage page = Page(editor);
      page.Document.TextContent = "def g(a):\n    return a * 2\ndef f(a):\n    b = a + 1\n    c = g(b)\n    return c\nx = 1\ny = f(x)\nz = y + 1\nprint('done', z)\n";
      page.ToggleBreakpoint(7);
      Assert.Equal(new[] { 8 }, Documents.ActiveDocument.GetBreakPointLines());
      var locals = new List<string>();
      // Traced on this script, the run stops at 8 and Step Into enters f at 4. Step Over moves to
      // 5, Step Out comes back to 9, Step Over reaches 10, and Continue prints "done 5", since
      // f(1) gives g(2), which is 4, and z is 5.
      string[] steps = { "m_tsbStepInto", "m_tsbStepOver", "m_tsbStepOut", "m_tsbStepOver", "m_tsbContinue" };
      List<int> lines = WhileDebugging(() => Menu(editor, "Run", "Debug"), (line, names) =>
      {
        locals.Add(string.Join(",", names.Where(n => n.Length == 1)));
        return steps[locals.Count - 1];
      });
      // Stepping out of f, which calls g before it returns, stops after f's call.
      Assert.Equal(new[] { 8, 4, 5, 9, 10 }, lines);
      Assert.Equal(new[] { "f,g,x", "a,b,c", "a,b,c", "f,g,x,y", "f,g,x,y,z" }, locals);   // a function's frame lists b and c before they are set
      Assert.Contains("done 5", Output(editor));
      // The editor's text must not stay read-only once debugging ends.
      Assert.True(page.Document.ReadOnly == false);

      // Stopping at the first stop ends the script before it prints, and the break is reported in
      // the exception window.
      lines = WhileDebugging(() => Menu(editor, "Run", "Debug"), (line, names) => "m_tsbStop");
      Assert.Equal(new[] { 8 }, lines);
      Assert.DoesNotContain("done", Output(editor));
      Form stopped = Application.OpenForms.Cast<Form>().Single(f => f.GetType().FullName == "RhinoSplash.ExceptionForm");
      Assert.Contains("Break Python Script", Ui.Find<TextBox>(stopped, t => true).Text);
      stopped.Close();
      CloseHost(main);
    }

    [Fact]
    public void RunWithoutDebuggingDoesNotStopAfterAFailedDebuggedRun()
    {
      Form main = MainWindow();
      ScriptForm editor = Interactive();
      Page(editor).Document.TextContent = "x = 1\nraise ValueError('bad value')\n";
      Page(editor).ToggleBreakpoint(1);
      Assert.Equal(new[] { 2 }, WhileDebugging(() => Menu(editor, "Run", "Debug"), (line, names) => "m_tsbContinue"));
      Assert.Contains("bad value", Output(editor));
      // Running without debugging after the failed debug run must not stop at the breakpoint, so
      // the timer sees no stop and the list stays empty.
      Assert.Empty(WhileDebugging(() => Menu(editor, "Run", "Run"), (line, names) => "m_tsbContinue"));
      Assert.Contains("bad value", Output(editor));
      CloseHost(main);
    }
  
    /// <summary>
    /// The display text replaces {Name} with the field value, which holds an unmatched opening
    /// brace.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Label {Name}")]
    public class Labelled
    {
      public string Name = "open{brace";
    }

    [Fact]
    public void LocalsShowADebuggerDisplayWithAnUnclosedBraceAndLeaveAGeneratorUnused()
    {
      Type node_type = typeof(DebugVariableList).GetNestedType("ValueNode", BindingFlags.NonPublic);
      object node = node_type.GetMethod("CreateNodeHelper").Invoke(null, new object[] { "label", new Labelled(), true });
      string text = null;
      // The text is read on a background thread joined for 5 seconds, so a hang while formatting
      // fails the test instead of blocking it.
      var worker = new System.Threading.Thread(() => text = (string)node_type.GetProperty("ValueString").GetValue(node)) { IsBackground = true };
      worker.Start();
      Assert.True(worker.Join(5000), "the value text never came");
      Assert.Equal("Label open{brace", text);

      // A generator expanded in the locals keeps its values for the script.
      PlugIn();
      var scope = RhinoPython.Host.Engine.CreateScope();
      RhinoPython.Host.Engine.Execute("g = (i for i in range(3))", scope);
      // Building a node for the generator must not use up its values: sum(g) still gives 0 + 1 + 2
      // = 3.
      node_type.GetMethod("CreateNodeHelper").Invoke(null, new object[] { "g", scope.GetVariable("g"), false });
      Assert.Equal(3, RhinoPython.Host.Engine.Execute<int>("sum(g)", scope));
    }

    [Fact]
    public void ConsoleRunsEachLineUntilQuit()
    {
      PlugIn();
      Form main = MainWindow();
      // The lines are queued before the console starts. The empty line ends the def block, so
      // print(f(x)) shows 43.
      foreach (string line in new[] { "x = 6*7", "def f(a):", "  return a+1", "", "print(f(x))", "quit" })
        RhinoApp.SendKeystrokes(line, true);
      Assert.Contains(">>> 43", Run("PythonConsole"));
      CloseHost(main);
    }

    [Fact]
    public void ASearchPathRemovedInOptionsNoLongerImports()
    {
      IronPythonPlugIn plugin = PlugIn();
      Form main = MainWindow();
      // An empty script is written only to learn the temp folder, where the module file then goes.
      string folder = Path.GetDirectoryName(Script(""));
      File.WriteAllText(Path.Combine(folder, "probe_module.py"), "value = 1\n");
      plugin.SearchPaths = plugin.SearchPaths.Concat(new[] { folder }).ToArray();
      RhinoPython.Host.SetSearchPaths(plugin.SearchPaths);
      // The r prefix keeps the backslashes in the Windows path as they are.
      Assert.Contains("True", Run("-_EditPythonScript Debugging=Off \"import sys; print(r'" + folder + "' in sys.path)\""));

      Answer(f => f.Text == "Python Options", f =>
      {
        ListBox paths = Ui.Find<ListBox>(f, l => true);
        paths.SelectedItem = folder;
        Ui.Find<Button>(f, b => b.Text == "Remove").PerformClick();
        Ui.Find<Button>(f, b => b.Text == "OK").PerformClick();
      }, () => OptionsForm.ShowOptionsDialog(main));
      // After the path is removed in the dialog, the import fails and the exception window names
      // the module.
      Run("-_EditPythonScript Debugging=Off \"import probe_module\"");
      Form error = Application.OpenForms.Cast<Form>().Single(f => f.GetType().FullName == "RhinoSplash.ExceptionForm");
      Assert.Contains("probe_module", Ui.Find<TextBox>(error, t => true).Text);
      error.Close();
      CloseHost(main);
    }
  }
}
