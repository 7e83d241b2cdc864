using System;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using Ripe.SharpDev;
using ScriptEditor.Model;

namespace RhinoDLR_Python
{
  /// <summary>
  /// The editor of one script: Python indenting and folding, completion on '.' and ' ', the
  /// text and modified state written back to the document, breakpoints toggled with F9.
  /// </summary>
  class EditorTabPage : TextEditorControl
  {
    public EditorTabPage(ScriptDocument document)
    {
      DocumentId = document.Id;
      FileName = document.FullPath;
      Document.FormattingStrategy = new PythonFormattingStrategy();
      Document.FoldingManager.FoldingStrategy = new PythonFoldingStrategy();
      Document.TextContent = document.Text;
      Document.FoldingManager.UpdateFoldings(FileName, null);
      Document.DocumentChanged += (s, e) =>
      {
        document.Text = Document.TextContent;
        document.Modified = true;
      };
      DocumentEvents.OnDocumentNameChange += OnNameChange;
      ModuleNameProvider = new ModuleNameCompletionProvider(null);
      ModuleItemProvider = new ModuleItemCompletionProvider(null);
      DotProvider = new DotCompletionProvider(null);
      ActiveTextAreaControl.TextArea.KeyPress += OnKeyPress;
      ActiveTextAreaControl.TextArea.KeyDown += OnKeyDown;
    }

    public Guid DocumentId { get; private set; }
    public ICompletionDataProvider ModuleNameProvider { get; private set; }
    public ICompletionDataProvider ModuleItemProvider { get; private set; }
    public ICompletionDataProvider DotProvider { get; private set; }

    void OnNameChange(Guid id)
    {
      if (id == DocumentId)
        FileName = Documents.DocumentFromId(id).FullPath;
    }

    void OnKeyPress(object sender, KeyPressEventArgs e)
    {
      if (!Intellisense.Enabled || Document.ReadOnly)
        return;
      ICompletionDataProvider provider = CodeComplete.GetCompletionProvider(this, e.KeyChar);
      if (provider == null)
        return;
      e.Handled = true;
      if (CodeCompletionWindow.ShowCompletionWindow(FindForm(), this, FileName ?? "", provider, e.KeyChar) == null)
        ActiveTextAreaControl.TextArea.InsertString(e.KeyChar.ToString());
    }

    void OnKeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.F9)
      {
        Documents.DocumentFromId(DocumentId).ToggleBreakpoint(ActiveTextAreaControl.Caret.Line + 1);
        e.Handled = true;
      }
    }

    protected override void Dispose(bool disposing)
    {
      DocumentEvents.OnDocumentNameChange -= OnNameChange;
      base.Dispose(disposing);
    }
  }
}
