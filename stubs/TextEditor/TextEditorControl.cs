// Replacement of ICSharpCode.TextEditor's editor control (not served): a TextBox kept in step
// with the document, its caret, Enter through the document's formatting strategy, folding
// markers refreshed on every change.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
  public class TextEditorProperties
  {
    /// <summary>
    /// Nothing in this stub reads the setting, so Tab still types a tab character into the TextBox;
    /// in the library, setting it makes typed tabs into spaces.
    /// </summary>
    public bool ConvertTabsToSpaces { get; set; } = true;
  }

  public class Caret
  {
    readonly TextArea m_area;
    internal Caret(TextArea area) { m_area = area; }

    /// <summary>The caret's offset in the document.</summary>
    public int Offset
    {
      get { return m_area.ToDocumentOffset(m_area.SelectionStart); }
    }

    public int Line { get { return Position.Line; } }
    public int Column { get { return Position.Column; } }

    /// <summary>Setting it scrolls to the caret; with FullRow the caret's line is selected.</summary>
    public TextLocation Position
    {
      get { return m_area.Document.OffsetToPosition(Offset); }
      set
      {
        int offset = m_area.Document.PositionToOffset(value);
        LineSegment line = m_area.Document.GetLineSegment(m_area.Document.OffsetToPosition(offset).Line);
        // With FullRow the whole line is selected and the target column is lost; the library only
        // paints the caret's row and keeps the caret at the column.
        if (m_area.LineViewerStyle == LineViewerStyle.FullRow)
          m_area.Select(m_area.ToBoxOffset(line.Offset), line.Length);
        else
          m_area.Select(m_area.ToBoxOffset(offset), 0);
        m_area.ScrollToCaret();
      }
    }
  }

  /// <summary>The editing surface: a multi-line TextBox over the document.</summary>
  public class TextArea : TextBox
  {
    bool m_updating;

    internal TextArea(IDocument document)
    {
      Multiline = true;
      AcceptsTab = true;
      WordWrap = false;
      HideSelection = false;
      ScrollBars = ScrollBars.Both;
      Font = new Font(FontFamily.GenericMonospace, 10f);
      Document = document;
      Caret = new Caret(this);
      Document.DocumentChanged += (s, e) => ShowDocument();
      ((DocumentClass)document).ReadOnlyChanged += (s, e) => ReadOnly = document.ReadOnly;
    }

    public IDocument Document { get; private set; }
    public Caret Caret { get; private set; }
    public TextEditorProperties TextEditorProperties { get; } = new TextEditorProperties();
    internal LineViewerStyle LineViewerStyle { get; set; }

    internal int ToDocumentOffset(int boxOffset)
    {
      return Text.Substring(0, Math.Min(boxOffset, Text.Length)).Replace("\r\n", "\n").Length;
    }

    internal int ToBoxOffset(int documentOffset)
    {
      string text = Text;
      int box = 0;
      for (int doc = 0; doc < documentOffset && box < text.Length; doc++)
        box += text[box] == '\r' && box + 1 < text.Length && text[box + 1] == '\n' ? 2 : 1;
      return box;
    }

    /// <summary>Shows a change made through the document, keeping the caret's offset.</summary>
    void ShowDocument()
    {
      if (m_updating || Text.Replace("\r\n", "\n") == Document.TextContent)
        return;
      m_updating = true;
      int caret = Math.Min(ToDocumentOffset(SelectionStart), Document.TextLength);
      Text = Document.TextContent;
      SelectionStart = ToBoxOffset(caret);
      m_updating = false;
    }

    protected override void OnTextChanged(EventArgs e)
    {
      if (!m_updating)
      {
        m_updating = true;
        ((DocumentClass)Document).SetText(Text);
        m_updating = false;
      }
      base.OnTextChanged(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // A new line is indented by the document's formatting strategy.
      if (e.KeyCode == Keys.Enter && !ReadOnly && Document.FormattingStrategy != null)
      {
        e.SuppressKeyPress = e.Handled = true;
        int offset = ToDocumentOffset(SelectionStart);
        Document.Replace(offset, ToDocumentOffset(SelectionStart + SelectionLength) - offset, "\n");
        int line = Document.OffsetToPosition(offset + 1).Line;
        int column = Document.FormattingStrategy.IndentLine(this, line);
        Caret.Position = new TextLocation(column, line);
        return;
      }
      base.OnKeyDown(e);
    }

    /// <summary>Types text at the caret, replacing the selection, as a key press would.</summary>
    public void InsertString(string text)
    {
      int offset = ToDocumentOffset(SelectionStart);
      Document.Replace(offset, ToDocumentOffset(SelectionStart + SelectionLength) - offset, text);
      Caret.Position = Document.OffsetToPosition(offset + text.Length);
    }
  }

  public class TextAreaControl : Panel
  {
    internal TextAreaControl(IDocument document)
    {
      TextArea = new TextArea(document) { Dock = DockStyle.Fill };
      Controls.Add(TextArea);
    }
    public TextArea TextArea { get; private set; }
    public Caret Caret { get { return TextArea.Caret; } }
  }

  public class TextEditorControl : UserControl
  {
    readonly DocumentClass m_document = new DocumentClass();

    public TextEditorControl()
    {
      ActiveTextAreaControl = new TextAreaControl(m_document) { Dock = DockStyle.Fill };
      Controls.Add(ActiveTextAreaControl);
      m_document.DocumentChanged += (s, e) => m_document.FoldingManager.UpdateFoldings(FileName, null);
    }

    public IDocument Document { get { return m_document; } }
    public TextAreaControl ActiveTextAreaControl { get; private set; }
    public string FileName { get; set; }

    public bool IsReadOnly
    {
      get { return ActiveTextAreaControl.TextArea.ReadOnly; }
      set { m_document.ReadOnly = value; }
    }

    public LineViewerStyle LineViewerStyle
    {
      get { return ActiveTextAreaControl.TextArea.LineViewerStyle; }
      set { ActiveTextAreaControl.TextArea.LineViewerStyle = value; }
    }

    public override string Text
    {
      get { return m_document.TextContent; }
      set { m_document.TextContent = value; }
    }

    public void LoadFile(string fileName)
    {
      FileName = fileName;
      // Only the text is read here; the library's LoadFile also picks a highlighting strategy from
      // the file's extension.
      m_document.TextContent = File.ReadAllText(fileName);
    }
  }
}
