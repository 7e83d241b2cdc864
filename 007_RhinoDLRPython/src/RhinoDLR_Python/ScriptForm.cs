/*
 * Hosts the editor window and keeps one EditorTabPage per open script in a fill panel under a tab
 * strip. The static DocumentEvents drive the pages: new and opened documents add a page, closed
 * ones remove it, an activated one is selected, and the form unsubscribes once it has closed. Run
 * and Debug hand the active script's path to the EditPythonScript command on the command line.
 * Outside callers use WriteOutput, ShowException and the debugging members to fill the output pane
 * and drive the step dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IronPython.Runtime.Exceptions;
using Microsoft.Scripting.Hosting;
using Ripe.SharpDev;
using ScriptEditor.Controls;
using ScriptEditor.Forms;
using ScriptEditor.Model;
using Utility;

namespace RhinoDLR_Python
{
  /// <summary>
  /// The editor window: the library browser and its help, the file tabs over one editor per open
  /// script, the output pane, the File menu with the recent files, and Run/Debug of the active
  /// script through the scripted EditPythonScript command.
  /// </summary>
  class ScriptForm : Form
  {
    /// <summary>
    /// SetEditorPanel ties the tab strip to m_editor_panel, and ShowPage selects a tab by the child
    /// order of that panel.
    /// </summary>
    readonly FileTabControl m_tabs = new FileTabControl { Dock = DockStyle.Top, Height = 26, AllowDrop = true };
    readonly Panel m_editor_panel = new Panel { Dock = DockStyle.Fill };
    readonly Controls.LibraryBrowserCtrl m_browser = new Controls.LibraryBrowserCtrl { Dock = DockStyle.Fill };
    readonly TextBox m_help = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
    readonly TextBox m_output = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
    readonly ToolStripMenuItem m_recent = new ToolStripMenuItem("Recent Files");

    public ScriptForm()
    {
      Text = "Python Script Editor";
      Size = new System.Drawing.Size(900, 650);
      ShowInTaskbar = false;

      var file = new ToolStripMenuItem("File");
      // New asks for a file name through FileNewForm, and the dialog's answer decides whether a
      // script is created.
      file.DropDownItems.Add(new ToolStripMenuItem("New", null, (s, e) => Documents.NewDocument(FileNewForm.ShowFileNewDialog)) { ShortcutKeys = Keys.Control | Keys.N });
      file.DropDownItems.Add(new ToolStripMenuItem("Open...", null, (s, e) => OpenWithDialog()) { ShortcutKeys = Keys.Control | Keys.O });
      file.DropDownItems.Add(new ToolStripMenuItem("Save", null, (s, e) => Documents.SaveDocument(Documents.ActiveDocumentId, false)) { ShortcutKeys = Keys.Control | Keys.S });
      file.DropDownItems.Add(new ToolStripMenuItem("Save As...", null, (s, e) => Documents.SaveDocument(Documents.ActiveDocumentId, true)));
      file.DropDownItems.Add(new ToolStripMenuItem("Close", null, (s, e) => Documents.ScriptCloseEventHelper(Documents.ActiveDocumentId)) { ShortcutKeys = Keys.Control | Keys.W });
      file.DropDownItems.Add(m_recent);
      file.DropDownItems.Add(new ToolStripMenuItem("Options...", null, (s, e) => OptionsForm.ShowOptionsDialog(this)));
      // MRUFileServer keeps the first two entries of the list.
      m_recent.DropDownItems.Add(new ToolStripMenuItem("Clear List", null, (s, e) => MRUFileServer.ClearAllMruRecords()));
      m_recent.DropDownItems.Add(new ToolStripSeparator());
      // The recent-file entries are rebuilt each time the menu opens, so files opened since last
      // time are listed.
      m_recent.DropDownOpening += (s, e) => MRUFileServer.BuildMRUMenuItems(m_recent, 9);
      var run = new ToolStripMenuItem("Run");
      run.DropDownItems.Add(new ToolStripMenuItem("Run", null, (s, e) => RunActiveScript(false)) { ShortcutKeys = Keys.F5 });
      run.DropDownItems.Add(new ToolStripMenuItem("Debug", null, (s, e) => RunActiveScript(true)) { ShortcutKeys = Keys.Control | Keys.F5 });
      var menu = new MenuStrip();
      menu.Items.AddRange(new ToolStripItem[] { file, run });

      var editor = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
      editor.Panel1.Controls.Add(m_editor_panel);
      // Added after the editor panel, the tab strip docks first and takes the top; the fill panel
      // gets the rest.
      editor.Panel1.Controls.Add(m_tabs);
      editor.Panel2.Controls.Add(m_output);
      var library = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
      library.Panel1.Controls.Add(m_browser);
      library.Panel2.Controls.Add(m_help);
      // Library on the left, editor on the right. The fixed first panel keeps the library's width
      // when the window resizes.
      var main = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
      main.Panel1.Controls.Add(library);
      main.Panel2.Controls.Add(editor);
      Controls.Add(main);
      Controls.Add(menu);
      MainMenuStrip = menu;
      // Splitter distances are set on Load, once the containers have their real heights. An editor
      // split 600 pixels high puts the output pane's border at 400.
      Load += (s, e) =>
      {
        main.SplitterDistance = 220;
        editor.SplitterDistance = editor.Height * 2 / 3;
        library.SplitterDistance = library.Height * 2 / 3;
      };

      m_tabs.SetEditorPanel(m_editor_panel);
      m_browser.PostHelpString += text => m_help.Text = text;
      CodeComplete.Intellisense.SetForm(this, m_browser);
      DocumentEvents.OnNewDocument += AddPage;
      DocumentEvents.OnOpenDocument += AddPage;
      DocumentEvents.OnCloseDocument += RemovePage;
      DocumentEvents.OnSetActiveDocument += ShowPage;
      // Scripts that were open before the window was created get their pages now.
      foreach (ScriptDocument doc in Documents.OpenDocuments)
        AddPage(doc.Id);
      // With no active document, a blank script is created without asking; otherwise the active
      // one is selected.
      if (Documents.ActiveDocument == null)
        Documents.NewDocument(() => new NewScriptUserInterfaceArgs { CreateScript = true, Script = "" });
      else
        ShowPage(Documents.ActiveDocumentId);
    }

    EditorTabPage FindPage(Guid id)
    {
      foreach (Control c in m_editor_panel.Controls)
        if (c is EditorTabPage page && page.DocumentId == id)
          return page;
      return null;
    }

    void AddPage(Guid id)
    {
      // Prevents a second page for one id, since the constructor loop and both the new and the
      // open event can report the same document.
      if (FindPage(id) == null)
        m_editor_panel.Controls.Add(new EditorTabPage(Documents.DocumentFromId(id)) { Dock = DockStyle.Fill });
    }

    void RemovePage(Guid id)
    {
      EditorTabPage page = FindPage(id);
      if (page == null)
        return;
      m_editor_panel.Controls.Remove(page);
      page.Dispose();
    }

    void ShowPage(Guid id)
    {
      EditorTabPage page = FindPage(id);
      if (page != null)
        m_tabs.SelectedIndex = m_editor_panel.Controls.GetChildIndex(page);
    }

    void OpenWithDialog()
    {
      using (var dlg = new OpenFileDialog { Filter = "Python scripts (*.py)|*.py|All files (*.*)|*.*" })
        if (dlg.ShowDialog(this) == DialogResult.OK)
          Documents.OpenDocument(dlg.FileName, true);
    }

    /// <summary>Runs the active script: its file when saved, else its text from TempScriptPath.</summary>
    void RunActiveScript(bool debug)
    {
      ScriptDocument doc = Documents.ActiveDocument;
      // Nothing runs while no document is active or while a command-line script is still running.
      if (doc == null || RhinoPython.Host.IsScriptRunning)
        return;
      string path = doc.FullPath;
      // An unsaved or edited script runs from its current text written to TempScriptPath, so the
      // run sees the editor's text, not the file on disk.
      if (string.IsNullOrEmpty(path) || doc.Modified)
      {
        File.WriteAllText(ScriptDocument.TempScriptPath, doc.Text);
        path = ScriptDocument.TempScriptPath;
      }
      m_output.Clear();
      // The path is quoted so that a path with spaces stays one argument; Debug passes
      // Debugging=On.
      Rhino.RhinoApp.RunScript(string.Format("-_EditPythonScript Debugging={0} \"{1}\"", debug ? "On" : "Off", path), false);
    }

    public void WriteOutput(string text)
    {
      // When called from another thread, Invoke runs the call on the UI thread and waits for it.
      if (m_output.InvokeRequired)
        m_output.Invoke((Action<string>)WriteOutput, text);
      else
        m_output.AppendText(text.Replace("\r\n", "\n"));
    }

    /// <summary>Writes the error, with the Python traceback, to the output pane.</summary>
    public void ShowException(Exception ex)
    {
      WriteOutput(RhinoPython.Host.Engine.GetService<ExceptionOperations>().FormatException(ex) + "\n");
    }

    /// <summary>Shows the help of the rhinoscriptsyntax function selected in the library browser.</summary>
    public void ShowHelpChm()
    {
      string name = m_browser.SelectedRhinoScriptNode();
      if (!string.IsNullOrEmpty(name))
        m_help.Text = CodeComplete.Intellisense.EvaluateHelp("import rhinoscriptsyntax", "rhinoscriptsyntax." + name);
    }

    public StepResult DebuggingState { get; private set; }

    /// <summary>While a script is debugged the editors are read-only.</summary>
    public void SetupDebugging(bool enable)
    {
      DebuggingState = enable ? StepResult.Continue : StepResult.NotDebugging;
      m_tabs.SetAllPagesReadOnly(enable);
    }

    /// <summary>Shows the step dialog at the line and waits for the user's step.</summary>
    public StepResult DebugBreakpoint(TraceBackFrame frame, string path, int line, Guid scriptIdAtStart)
    {
      // The user's step from the dialog is kept in DebuggingState and returned.
      DebuggingState = DebuggerForm.ShowDebugDialog(frame, path, line);
      return DebuggingState;
    }

    public void SetDebuggingOff()
    {
      DebuggerForm.KillDebugDialog();
      m_tabs.SetAllPagesReadOnly(false);
      DebuggingState = StepResult.NotDebugging;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      // The base class runs first so FormClosing handlers may cancel. If the save prompt is
      // refused or cancelled, the window also stays open.
      if (e.Cancel || !SaveModifiedFilesDialog.RequestSaveAllModified(false))
      {
        e.Cancel = true;
        return;
      }
      // Closes every script, looping over a copy of OpenDocuments.
      foreach (ScriptDocument doc in Documents.OpenDocuments.ToArray())
        Documents.CloseDocument(doc.Id);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      // The static events would otherwise keep calling into this closed form.
      DocumentEvents.OnNewDocument -= AddPage;
      DocumentEvents.OnOpenDocument -= AddPage;
      DocumentEvents.OnCloseDocument -= RemovePage;
      DocumentEvents.OnSetActiveDocument -= ShowPage;
      base.OnFormClosed(e);
    }
  }
}
