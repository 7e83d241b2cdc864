using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using RhinoDLR_Python;
using RhinoDLR_Python.Controls;
using Xunit;

namespace Tests
{
  public class PythonTests
  {
    static IronPythonPlugIn s_plugin;

    /// <summary>As the host loads the plug-in: the plug-in object and its command.</summary>
    static IronPythonPlugIn PlugIn()
    {
      if (s_plugin == null)
      {
        s_plugin = new IronPythonPlugIn();
        new EditPythonScriptCommand();
      }
      return s_plugin;
    }

    static Form MainWindow()
    {
      var main = new Form { Text = "Host" };
      main.Show();
      RhinoApp.MainForm = main;
      return main;
    }

    static void Pump(Func<bool> until, int seconds = 30)
    {
      for (DateTime end = DateTime.Now.AddSeconds(seconds); !until() && DateTime.Now < end; System.Threading.Thread.Sleep(20))
        Application.DoEvents();
    }

    static string Script(string text)
    {
      string file = Path.Combine(Path.GetTempPath(), "py-" + Guid.NewGuid().ToString("N") + ".py");
      File.WriteAllText(file, text);
      return file;
    }

    /// <summary>Runs the macro and returns what it wrote to the command line.</summary>
    static string Run(string macro)
    {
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
      Assert.Contains("sum 5 True", Run("-_EditPythonScript \"" + file + "\""));
      Assert.Contains("SCRIPTED", Run("-_EditPythonScript Debugging=Off \"print('scripted'.upper())\""));
      Assert.Equal(2, completed);

      // An error is shown in the exception window (no editor is open) and the command completes.
      Run("-_EditPythonScript \"raise ValueError('broken script')\"");
      Form error = Application.OpenForms.Cast<Form>().Single(f => f.GetType().FullName == "RhinoSplash.ExceptionForm");
      Assert.Contains("broken script", Ui.Find<TextBox>(error, t => true).Text);
      error.Close();
      Assert.Equal(3, completed);

      Run("-_EditPythonScript \"import sys; sys.exit(0)\"");
      Pump(() => main.IsDisposed, 5);
      Assert.True(main.IsDisposed);
    }

    static TreeNode Node(TreeNodeCollection nodes, params string[] path)
    {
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
        Pump(() => tree.Nodes.Cast<TreeNode>().All(n => n.Nodes.Count > 0 && !n.Nodes[0].Text.StartsWith("Loading")), 60);

        tree.SelectedNode = Node(tree.Nodes, "<python>", "abs");
        Assert.Contains("docs.python.org/library/functions.html#abs", help);
        tree.SelectedNode = Node(tree.Nodes, "rhinoscriptsyntax", "utility", "Prompt");
        Assert.Equal("Writes a message to the command line.", help);
        Assert.NotNull(Node(tree.Nodes, "rhinoscriptsyntax", "application", "Command"));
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
      Assert.Null(intellisense.GetModuleItems("no_such_module"));
      Assert.True(intellisense.IsRhinoScriptSyntaxFunction("prompt"));

      List<string> names;
      List<int> images;
      Assert.True(intellisense.Evaluate("import System", "System.IO", out names, out images));
      Assert.Contains("Path", names);
      Assert.True(intellisense.Evaluate("import Rhino", "Rhino.Commands.Result", out names, out images));
      Assert.Contains("Success", names);
      Assert.All(images, i => Assert.Equal(10, i));
      Assert.True(intellisense.Evaluate("word = 'abc'", "word", out names, out images));
      Assert.Contains("upper", names);
      Assert.False(intellisense.Evaluate("", "undefined_thing", out names, out images));

      Assert.Contains("Writes a message to the command line.", intellisense.EvaluateHelp("import rhinoscriptsyntax", "rhinoscriptsyntax.Prompt"));
    }
  }
}
