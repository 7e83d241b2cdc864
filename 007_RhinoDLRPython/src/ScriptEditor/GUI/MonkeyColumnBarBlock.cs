using System.Drawing;

namespace ScriptEditor.GUI {
  /// <summary>
  /// Data structure for a Column
  /// Required when used with Designer.
  /// </summary>
  class MonkeyColumnBarBlock {

    string m_Header = "Column";
    double m_Part;
    int m_MinWidth = 10;
    Rectangle m_Block = new Rectangle(0, 0, 20, 20);

    public string Header {
      get {
        return m_Header;
      }
      set {
        m_Header = value;
      }
    }

    public int MinWidth {
      get {
        return m_MinWidth;
      }
      set {
        m_MinWidth = value;
      }
    }

    /// <summary>
    /// Stores part as a fraction of total. For example, 100 of 400 gives 0.25, which Width reads
    /// back as 25. A total of zero gives Infinity or NaN rather than an exception.
    /// </summary>
    public void SetRelativeWidth(int total, int part) {
      m_Part = (double)part / (double)total;
    }

    /// <summary>
    /// Width as a percentage 0--100.
    /// </summary>
    public double Width {
      get {
        return 100.0 * m_Part;
      }
      // The percentage is stored as a fraction: setting 45 stores 0.45.
      set {
        m_Part = 0.01 * value;
      }
    }

    /// <summary>
    /// Dimensions set by ColumnBar
    /// </summary>
    public Rectangle Block {
      get {
        return m_Block;
      }
    }

    /// <summary>
    /// Called by ColumnBar
    /// </summary>
    public void SetBlock(int left, int width, int height) {
      m_Block.X = left;
      // The width is never below MinWidth. For example, with MinWidth 100 a width of 60 becomes
      // 100. Left and height are taken as given.
      m_Block.Width = System.Math.Max(width, m_MinWidth);
      m_Block.Height = height;
    }
  }
}
