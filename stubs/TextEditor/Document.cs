// Replacement of ICSharpCode.TextEditor's document model (not served): the text, its lines and
// their words (one word per blank, punctuation words apart; Python comments green, strings red),
// the formatting and folding strategy hooks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace ICSharpCode.TextEditor
{
  public struct TextLocation
  {
    public TextLocation(int column, int line) { X = column; Y = line; }
    public int X;
    public int Y;
    public int Column { get { return X; } }
    public int Line { get { return Y; } }
  }
}

namespace ICSharpCode.TextEditor.Document
{
  public enum LineViewerStyle { None, FullRow }
  public enum TextWordType { Word, Space, Tab }
  public enum FoldType { MemberBody }

  public class TextWord
  {
    internal TextWord(string word, TextWordType type, Color color) { Word = word; Type = type; Color = color; }
    public string Word { get; private set; }
    public TextWordType Type { get; private set; }
    public Color Color { get; private set; }
    public int Length { get { return Word.Length; } }
    public bool IsWhiteSpace { get { return Type != TextWordType.Word; } }
  }

  public class LineSegment
  {
    internal LineSegment(int lineNumber, int offset, string text, int delimiterLength)
    {
      LineNumber = lineNumber;
      Offset = offset;
      Length = text.Length;
      TotalLength = text.Length + delimiterLength;
      Words = Tokenize(text);
    }
    public int LineNumber { get; private set; }
    public int Offset { get; private set; }
    public int Length { get; private set; }
    public int TotalLength { get; private set; }
    /// <summary>
    /// Always false here, unlike the library, where a segment reports true once its line is
    /// removed; here Split builds new segments after every change instead.
    /// </summary>
    public bool IsDeleted { get { return false; } }
    public List<TextWord> Words { get; private set; }

    /// <summary>The word covering the 0-based column, or null.</summary>
    public TextWord GetWord(int column)
    {
      int start = 0;
      foreach (TextWord word in Words)
      {
        if (column >= start && column < start + word.Length)
          return word;
        start += word.Length;
      }
      return null;
    }

    /// <summary>Python words: blanks one by one, names and numbers whole, "#..." and quoted
    /// strings whole, any other character alone.</summary>
    static List<TextWord> Tokenize(string text)
    {
      // The colours are fixed to these Python rules, whereas the library takes them from the
      // document's highlighting strategy. A quote with no closing match runs to the end of the
      // line, and a trailing backslash cannot push the end past the text.
      var words = new List<TextWord>();
      int i = 0;
      while (i < text.Length)
      {
        char c = text[i];
        int end = i + 1;
        TextWordType type = TextWordType.Word;
        Color color = Color.Black;
        if (c == ' ' || c == '\t')
          type = c == ' ' ? TextWordType.Space : TextWordType.Tab;
        else if (c == '#')
        {
          end = text.Length;
          color = Color.Green;
        }
        else if (c == '"' || c == '\'')
        {
          while (end < text.Length && text[end] != c)
            end += text[end] == '\\' ? 2 : 1;
          end = Math.Min(end + 1, text.Length);
          color = Color.Red;
        }
        else if (char.IsLetterOrDigit(c) || c == '_')
          while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
            end++;
        words.Add(new TextWord(text.Substring(i, end - i), type, color));
        i = end;
      }
      return words;
    }
  }

  public class FoldMarker
  {
    public FoldMarker(IDocument document, int startLine, int startColumn, int endLine, int endColumn, FoldType foldType, string foldText)
    {
      // The document, the columns and the fold type are accepted and dropped, so a marker here
      // keeps only its lines and text; the library's FoldMarker keeps them all.
      StartLine = startLine; EndLine = endLine; FoldText = foldText;
    }
    public int StartLine { get; private set; }
    public int EndLine { get; private set; }
    public string FoldText { get; private set; }
  }

  public interface IFoldingStrategy
  {
    List<FoldMarker> GenerateFoldMarkers(IDocument document, string fileName, object parseInformation);
  }

  /// <summary>Asks the strategy for the fold markers whenever the text changes.</summary>
  public class FoldingManager
  {
    readonly IDocument m_document;
    internal FoldingManager(IDocument document) { m_document = document; }
    public IFoldingStrategy FoldingStrategy { get; set; }
    public List<FoldMarker> FoldMarker { get; private set; } = new List<FoldMarker>();
    public void UpdateFoldings(string fileName, object parseInfo)
    {
      FoldMarker = FoldingStrategy == null ? new List<FoldMarker>() : FoldingStrategy.GenerateFoldMarkers(m_document, fileName, parseInfo);
    }
  }

  /// <summary>Indents a new line as the line above it.</summary>
  public class DefaultFormattingStrategy
  {
    /// <summary>Indents the line and returns the caret column after the indentation.</summary>
    public int IndentLine(TextArea textArea, int line) { return SmartIndentLine(textArea, line); }

    protected string GetIndentation(TextArea textArea, int lineNumber)
    {
      string text = textArea.Document.GetText(textArea.Document.GetLineSegment(lineNumber));
      return text.Substring(0, text.Length - text.TrimStart(' ', '\t').Length);
    }

    protected virtual int SmartIndentLine(TextArea textArea, int line)
    {
      if (line <= 0)
        return 0;
      IDocument document = textArea.Document;
      LineSegment current = document.GetLineSegment(line);
      string indentation = GetIndentation(textArea, line - 1);
      string text = document.GetText(current);
      document.Replace(current.Offset, current.Length, indentation + text.TrimStart(' ', '\t'));
      return indentation.Length;
    }
  }

  public interface IDocument
  {
    bool ReadOnly { get; set; }
    string TextContent { get; set; }
    int TextLength { get; }
    int TotalNumberOfLines { get; }
    LineSegment GetLineSegment(int line);
    string GetText(LineSegment segment);
    string GetText(int offset, int length);
    void Replace(int offset, int length, string text);
    TextLocation OffsetToPosition(int offset);
    int PositionToOffset(TextLocation position);
    DefaultFormattingStrategy FormattingStrategy { get; set; }
    FoldingManager FoldingManager { get; }
    event EventHandler DocumentChanged;
  }

  /// <summary>The text with "\n" line ends; lines are split again after every change.</summary>
  public class DocumentClass : IDocument
  {
    string m_text = "";
    List<LineSegment> m_lines;

    public DocumentClass() { FoldingManager = new FoldingManager(this); Split(); }

    bool m_read_only;
    public bool ReadOnly
    {
      get { return m_read_only; }
      set { m_read_only = value; ReadOnlyChanged?.Invoke(this, EventArgs.Empty); }
    }
    internal event EventHandler ReadOnlyChanged;
    public DefaultFormattingStrategy FormattingStrategy { get; set; } = new DefaultFormattingStrategy();
    public FoldingManager FoldingManager { get; private set; }
    public event EventHandler DocumentChanged;

    public string TextContent
    {
      get { return m_text; }
      set { SetText(value ?? ""); }
    }

    public int TextLength { get { return m_text.Length; } }
    public int TotalNumberOfLines { get { return m_lines.Count; } }

    public LineSegment GetLineSegment(int line)
    {
      return line >= 0 && line < m_lines.Count ? m_lines[line] : null;
    }

    public string GetText(LineSegment segment) { return m_text.Substring(segment.Offset, segment.Length); }
    public string GetText(int offset, int length) { return m_text.Substring(offset, length); }

    public void Replace(int offset, int length, string text)
    {
      // Unlike the library's DocumentClass, which ignores changes while ReadOnly is set, this
      // Replace edits the text whatever ReadOnly says; the offsets are plain indexes into the
      // text, and Substring throws when they fall outside it.
      SetText(m_text.Substring(0, offset) + text + m_text.Substring(offset + length));
    }

    public TextLocation OffsetToPosition(int offset)
    {
      for (int i = m_lines.Count - 1; i >= 0; i--)
        if (offset >= m_lines[i].Offset)
          return new TextLocation(offset - m_lines[i].Offset, i);
      return new TextLocation(0, 0);
    }

    public int PositionToOffset(TextLocation position)
    {
      LineSegment line = GetLineSegment(Math.Max(0, Math.Min(position.Line, m_lines.Count - 1)));
      return line.Offset + Math.Max(0, Math.Min(position.Column, line.Length));
    }

    internal void SetText(string text)
    {
      // Every "\r\n" becomes "\n" before the text is stored, so offsets count one character per
      // line end; the library keeps the line delimiters as they were given. Text equal to the
      // current text raises no DocumentChanged here.
      text = text.Replace("\r\n", "\n");
      if (text == m_text)
        return;
      m_text = text;
      Split();
      DocumentChanged?.Invoke(this, EventArgs.Empty);
    }

    void Split()
    {
      m_lines = new List<LineSegment>();
      int offset = 0;
      foreach (string line in m_text.Split('\n'))
      {
        bool last = offset + line.Length >= m_text.Length;
        m_lines.Add(new LineSegment(m_lines.Count, offset, line, last ? 0 : 1));
        offset += line.Length + 1;
      }
    }
  }
}
