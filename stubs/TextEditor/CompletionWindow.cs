// Replacement of ICSharpCode.TextEditor's code completion (not served): the provider interfaces
// and a popup that lists a provider's data, narrows it as identifier keys are typed and inserts
// the choice through the provider.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.TextEditor;

namespace ICSharpCode.TextEditor.Gui.CompletionWindow
{
  public enum CompletionDataProviderKeyResult { NormalKey, InsertionKey }

  public interface ICompletionData
  {
    string Text { get; }
    int ImageIndex { get; }
    bool InsertAction(TextArea textArea, char ch);
  }

  public interface ICompletionDataProvider
  {
    ImageList ImageList { get; }
    string PreSelection { get; }
    int DefaultIndex { get; }
    CompletionDataProviderKeyResult ProcessKey(char key);
    bool InsertAction(ICompletionData data, TextArea textArea, int insertionOffset, char key);
    ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped);
  }

  public class DefaultCompletionData : ICompletionData
  {
    public DefaultCompletionData(string text, int imageIndex) { Text = text; ImageIndex = imageIndex; }
    public string Text { get; private set; }
    public int ImageIndex { get; private set; }

    /// <summary>Inserts the text at the caret.</summary>
    public bool InsertAction(TextArea textArea, char ch)
    {
      textArea.InsertString(Text);
      return false;
    }
  }

  /// <summary>
  /// The list under the caret. Identifier keys are typed into the editor and narrow the list to
  /// the entries starting with the typed text; an insertion key or a double click replaces the
  /// typed text with the chosen entry; Escape closes it.
  /// </summary>
  public class CodeCompletionWindow : Form
  {
    readonly ICompletionDataProvider m_provider;
    readonly TextArea m_area;
    readonly ICompletionData[] m_data;
    readonly int m_start;
    public readonly ListBox List = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

    CodeCompletionWindow(ICompletionDataProvider provider, TextArea area, ICompletionData[] data)
    {
      m_provider = provider;
      m_area = area;
      m_data = data.OrderBy(d => d.Text, StringComparer.OrdinalIgnoreCase).ToArray();
      m_start = area.Caret.Offset;
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      Size = new Size(220, 160);
      Controls.Add(List);
      Filter();
      List.KeyPress += (s, e) => { e.Handled = true; ProcessKey(e.KeyChar); };
      List.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) { Close(); m_area.Focus(); } else if (e.KeyCode == Keys.Enter) { e.Handled = true; Insert('\n'); } };
      List.DoubleClick += (s, e) => Insert('\0');
      Deactivate += (s, e) => Close();
    }

    /// <summary>Opens the list for the provider's data, or returns null when it has none.</summary>
    public static CodeCompletionWindow ShowCompletionWindow(Form parent, TextEditorControl control, string fileName, ICompletionDataProvider provider, char firstChar)
    {
      TextArea area = control.ActiveTextAreaControl.TextArea;
      ICompletionData[] data = provider.GenerateCompletionData(fileName, area, firstChar);
      if (data == null || data.Length == 0)
        return null;
      if (firstChar != '\0')
        area.InsertString(firstChar.ToString());
      var window = new CodeCompletionWindow(provider, area, data);
      Point caret = area.GetPositionFromCharIndex(Math.Max(0, area.SelectionStart - 1));
      window.Location = area.PointToScreen(new Point(caret.X, caret.Y + area.Font.Height + 2));
      window.Show(parent);
      window.List.Focus();
      return window;
    }

    string Typed { get { return m_area.Document.GetText(m_start, Math.Max(0, m_area.Caret.Offset - m_start)); } }

    void Filter()
    {
      string typed = Typed;
      List.Items.Clear();
      foreach (ICompletionData d in m_data.Where(d => d.Text.StartsWith(typed, StringComparison.OrdinalIgnoreCase)))
        List.Items.Add(d.Text);
      if (List.Items.Count > 0)
        List.SelectedIndex = 0;
    }

    /// <summary>Handles a key typed while the list is open.</summary>
    public void ProcessKey(char key)
    {
      if (key == '\b')
      {
        if (m_area.Caret.Offset <= m_start) { Close(); return; }
        m_area.Document.Replace(m_area.Caret.Offset - 1, 1, "");
        Filter();
        return;
      }
      if (m_provider.ProcessKey(key) == CompletionDataProviderKeyResult.NormalKey)
      {
        m_area.InsertString(key.ToString());
        Filter();
        return;
      }
      Insert(key);
    }

    void Insert(char key)
    {
      ICompletionData data = m_data.FirstOrDefault(d => d.Text == (string)List.SelectedItem);
      Close();
      if (data == null)
        return;
      m_area.Document.Replace(m_start, m_area.Caret.Offset - m_start, "");
      m_area.Caret.Position = m_area.Document.OffsetToPosition(m_start);
      m_provider.InsertAction(data, m_area, m_start, key);
      if (key != '\0' && key != '\n')
        m_area.InsertString(key.ToString());
      m_area.Focus();
    }
  }
}
