/*
 * Runs Python for a Rhino command: interactively it opens the script editor window, and when run
 * from a script or macro it reads one line of Python source or a .py path at the command prompt
 * and executes it. The script scope and the editor form are kept in fields and reused by later
 * runs. A scripted run sends output to the editor only while the editor is visible. It turns on
 * debugging only when the Debugging option is On and the editor exists. Both paths turn view
 * redraw back on if it was left off.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using RhinoSplash;
using IronPython.Runtime;
using IronPython.Runtime.Types;
using Microsoft.Scripting.Actions;
using Microsoft.Scripting.Runtime;
namespace RhinoDLR_Python
{
  [
  System.Runtime.InteropServices.Guid("eca7249f-23ab-4e2f-a493-01f45bece851"), 
  Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)
  ]
  public class EditPythonScriptCommand : Command
  {
    /// <summary>
    /// Created on the first scripted run and reused by every later scripted run of this command
    /// instance.
    /// </summary>
    RhinoPython.PythonScriptScope m_scriptscope;
    /// <summary>
    /// Set by ShowEditor and may be null or disposed, so each use in RunScripted checks it first.
    /// </summary>
    ScriptForm m_RunScriptForm;

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("EditPythonScript"); }
    }
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (mode == RunMode.Interactive)
        return RunInteractive(doc);
      else
      {
        // Only the scripted path fires the plug-in's command-complete callback, and it fires
        // whatever result RunScripted returned.
        var rc = RunScripted(doc);
        IronPythonPlugIn.thePlugIn.FireCommandCompleteCallback();
        return rc;
      }
    }

    Result RunScripted(RhinoDoc doc)
    {
      var go = new GetString();
      go.SetCommandPrompt(">>>");
      OptionToggle toggle = new OptionToggle(true, "Off", "On");
      go.AddOptionToggle("Debugging", ref toggle);
      // Get returns Option each time the Debugging toggle is clicked, so the loop keeps prompting
      // until a string, a cancel or another result arrives; toggle.CurrentValue then holds the
      // final choice.
      while (GetResult.Option == go.Get()){}
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      string statements = go.StringResult();

      if (m_scriptscope == null)
      {
        m_scriptscope = new RhinoPython.PythonScriptScope();
        m_scriptscope.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
      }

      // strip parentheses if scripted
      if (statements.StartsWith("(")  &&  statements.EndsWith(")"))
        statements = statements.Substring(1, statements.Length - 2);
      // Trimming happens after the parentheses are stripped, so "( print 1 )" becomes " print 1 "
      // and then "print 1".
      statements = statements.Trim();

      if (!string.IsNullOrEmpty(statements))
      {
        if (m_RunScriptForm != null && m_RunScriptForm.Visible)
          m_scriptscope.Output = m_RunScriptForm.WriteOutput;
        else
          m_scriptscope.Output = RhinoApp.Write;

        string filename = null;
        // Input is treated as a file only if it ends in .py (any case) and the file exists;
        // everything else runs as source text.
        if (statements.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase) && System.IO.File.Exists(statements))
          filename = statements;
        else
          statements = statements + "\n"; // newline to flush
        m_scriptscope.SetupScriptContext(doc);
       
        bool use_debugger = false;
        try
        {
          RhinoPython.Host.OnBeginScript();
          // use_debugger records whether SetupDebugging succeeded, so the finally block undoes
          // only debugging that was actually turned on.
          if (toggle.CurrentValue && m_RunScriptForm != null)
          {
            use_debugger = IronPythonPlugIn.thePlugIn.Debugger.SetupDebugging(m_RunScriptForm, true);
          }
          if (filename != null)
            m_scriptscope.ExecuteFile(filename);
          else
            m_scriptscope.ExecuteScript(statements);
        }
        catch (IronPython.Runtime.Exceptions.SystemExitException)
        {
          if( m_RunScriptForm != null)
            m_RunScriptForm.SetDebuggingOff();
          // A Python sys.exit() arrives as SystemExitException, and here it closes Rhino after
          // debugging is switched off in the editor.
          Rhino.RhinoApp.Exit();
        }
        catch (Exception ex)
        {
          // The editor shows the error only when it is visible and its debugger is not in the
          // Break state; otherwise the separate exception dialog is used.
          if (m_RunScriptForm != null && m_RunScriptForm.DebuggingState != StepResult.Break)
          {
            if (m_RunScriptForm.Visible)
              m_RunScriptForm.ShowException(ex);
            else
              ExceptionForm.ShowException(ex);
          }
          else
            ExceptionForm.ShowException(ex);
        }
        finally
        {
          // Also after an error or a Stop, so a later run without debugging does not stop.
          if (use_debugger)
            IronPythonPlugIn.thePlugIn.Debugger.SetupDebugging(null, false);
          // Runs in finally, so every OnBeginScript is paired with OnEndScript even when the
          // script throws.
          RhinoPython.Host.OnEndScript();
        }
        if (m_RunScriptForm != null)
          m_RunScriptForm.SetDebuggingOff();
      }

      // A script may turn redraw off, so it is turned back on and one redraw is forced to refresh
      // the views.
      if (!doc.Views.RedrawEnabled)
      {
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
      }

      return Result.Success;
    }

    void OnAppClosing(object sender, EventArgs e)
    {
      ScriptEditor.Forms.SaveModifiedFilesDialog.RequestSaveAllModified(true);
    }

    Result RunInteractive(RhinoDoc doc)
    {
      // Removing the handler before adding it keeps exactly one subscription, however often the
      // command runs.
      Rhino.RhinoApp.Closing -= OnAppClosing;
      Rhino.RhinoApp.Closing += OnAppClosing;

      RhinoPython.Host.SetupScriptContext(doc);
      ShowEditor();
      if (!doc.Views.RedrawEnabled)
      {
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
      }
      return Result.Success;
    }

    void ShowEditor()
    {
      // A missing or closed form is recreated, a hidden form is shown again, and a minimized form
      // is restored.
      if (null == m_RunScriptForm || m_RunScriptForm.IsDisposed)
      {
        m_RunScriptForm = new ScriptForm();
        m_RunScriptForm.Show(RhinoApp.MainWindow());
      }
      else if (!m_RunScriptForm.Visible)
      {
        m_RunScriptForm.Show(RhinoApp.MainWindow());
      }
      else if (m_RunScriptForm.WindowState == System.Windows.Forms.FormWindowState.Minimized)
      {
        m_RunScriptForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
      }

      System.Drawing.Rectangle r = m_RunScriptForm.Bounds;
      System.Drawing.Rectangle desktop = System.Windows.Forms.Screen.GetBounds(r);
      System.Drawing.Rectangle intersection = System.Drawing.Rectangle.Intersect(desktop, r);
      // If fewer than 20 pixels of the form overlap its screen in either direction, it moves to
      // (100,100); for example, a form at x=1910 on a 1920-wide screen overlaps by 10 and is
      // moved.
      if( intersection.IsEmpty || (intersection.Width < 20 || intersection.Height < 20) )
      {
        m_RunScriptForm.SetDesktopLocation(100, 100);
      }
    }

  }
}
