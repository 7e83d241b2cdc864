/*
 * Puts one script document in a text editor. The text is loaded from the document and each edit is
 * copied back, a rename updates FileName, typed keys may open completion, and a left margin panel
 * draws and toggles breakpoints. Breakpoints and renames look the document up again by DocumentId.
 * Dispose drops the page's subscription to the static rename event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using Ripe.SharpDev;
using ScriptEditor.Model;

namespace RhinoDLR_Python
{
  /// <summary>
  /// The editor of one script: Python indenting and folding, completion on '.' and ' ', the
  /// text and modified state written back to the document, breakpoints toggled with F9 or a
  /// click in the margin, where they show.
  /// </summary>
  class EditorTabPage : TextEditorControl
  {
    /// <summary>
    /// This 16-pixel strip shows the red breakpoint dots, and a click on it toggles the breakpoint
    /// of that line.
    /// </summary>
    readonly Panel m_margin = new Panel { Dock = DockStyle.Left, Width = 16 };

    public EditorTabPage(ScriptDocument document)
    {
      DocumentId = document.Id;
      FileName = document.FullPath;
      Document.FormattingStrategy = new PythonFormattingStrategy();
      Document.FoldingManager.FoldingStrategy = new PythonFoldingStrategy();
      // The text is loaded before the change handler is attached, so opening a script does not
      // mark it modified.
      Document.TextContent = document.Text;
      // Each edit copies the whole text back, so the document's Text matches what the editor
      // shows.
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
      Controls.Add(m_margin);
      m_margin.Paint += PaintBreakpoints;
      m_margin.MouseDown += (s, e) => ToggleBreakpoint(LineAt(e.Y));
      TextArea area = ActiveTextAreaControl.TextArea;
      // These four repaints keep the dots next to their lines after edits, key presses, clicks and
      // scrolling.
      area.TextChanged += (s, e) => m_margin.Invalidate();
      area.KeyUp += (s, e) => m_margin.Invalidate();
      area.MouseUp += (s, e) => m_margin.Invalidate();
      area.MouseWheel += (s, e) => m_margin.Invalidate();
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
      // There is no completion while intellisense is off or while the document is read-only.
      if (!Intellisense.Enabled || Document.ReadOnly)
        return;
      ICompletionDataProvider provider = CodeComplete.GetCompletionProvider(this, e.KeyChar);
      if (provider == null)
        return;
      // The key is swallowed here. When no completion window opens, the character is inserted by
      // hand, so typing '.' still puts a dot in the text.
      e.Handled = true;
      if (CodeCompletionWindow.ShowCompletionWindow(FindForm(), this, FileName ?? "", provider, e.KeyChar) == null)
        ActiveTextAreaControl.TextArea.InsertString(e.KeyChar.ToString());
    }

    void OnKeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.F9)
      {
        ToggleBreakpoint(ActiveTextAreaControl.Caret.Line);
        e.Handled = true;
      }
    }

    /// <summary>Sets or clears the breakpoint of a 0-based editor line (1-based in the document).</summary>
    public void ToggleBreakpoint(int line)
    {
      Documents.DocumentFromId(DocumentId).ToggleBreakpoint(line + 1);
      m_margin.Invalidate();
    }

    int LineAt(int y)
    {
      TextArea area = ActiveTextAreaControl.TextArea;
      // Takes the character at x = 2 at that height and returns its editor line.
      return Document.OffsetToPosition(area.GetCharIndexFromPosition(new Point(2, y))).Line;
    }

    void PaintBreakpoints(object sender, PaintEventArgs e)
    {
      TextArea area = ActiveTextAreaControl.TextArea;
      foreach (int line in Documents.DocumentFromId(DocumentId)?.GetBreakPointLines() ?? new int[0])
      {
        // Converts the line back to 0-based. A breakpoint past the last line has no segment and is
        // not drawn.
        var segment = Document.GetLineSegment(line - 1);
        if (segment != null)
          e.Graphics.FillEllipse(Brushes.Red, 3, area.GetPositionFromCharIndex(segment.Offset).Y + 2, 10, 10);
      }
    }

    protected override void Dispose(bool disposing)
    {
      // Unsubscribed first, since the static event would otherwise keep calling this page.
      DocumentEvents.OnDocumentNameChange -= OnNameChange;
      base.Dispose(disposing);
    }
  }
}
