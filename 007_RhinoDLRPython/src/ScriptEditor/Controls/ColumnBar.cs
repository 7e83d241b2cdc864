using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using ScriptEditor;
using ScriptEditor.GUI;

namespace ScriptEditor.Controls
{
  /// <summary>
  /// Provides a visual column bar that can be freely dragged by a mouse
  /// </summary>
  partial class ColumnBar : UserControl
  {
    #region internals
    MonkeyColumnBarBlock[] m_Columns;
    Pen m_dark_pen;
    Pen m_light_pen;

    public event EventHandler ColumnLayoutChanged;

    bool bPerformRedistribute = true;
    int m_columnEdgeDragIndex = -1;
    #endregion
    /// <summary>
    /// Constructs a new instance of the class.
    /// </summary>
    public ColumnBar()
    {
      InitializeComponent();
    }
    /// <summary>
    /// Gets or sets the current set of columns tracked by the control.
    /// </summary>
    public MonkeyColumnBarBlock[] ColumnCollection
    {
      get
      {
        return m_Columns;
      }
      set
      {
        m_Columns = value;
        Redistribute();
        this.Refresh();
      }
    }
    /// <summary>
    /// Gets the number of columns in <see cref="ColumnBar.ColumnCollection"/>
    /// </summary>
    public int ColumnCount
    {
      get
      {
        if (m_Columns == null)
          return 0;
        return m_Columns.Length;
      }
    }
    /// <summary>
    /// Column Width is read as a percentage of the control width. The last column takes whatever
    /// remains, so rounding never leaves a gap: with Width 101 and two 50% columns, the first gets
    /// (int)50.5 = 50 and the last gets 101 - 50 = 51.
    /// </summary>
    private void Redistribute()
    {
      if (m_Columns == null)
        return;
      int offset = 0;

      for (int i = 0; i < m_Columns.Length; i++)
      {
        int width = (int)(Width * (0.01 * m_Columns[i].Width));
        if (i == (m_Columns.Length - 1))
          width = Width - offset;
        // Later columns start where this one actually ended, so blocks always tile edge to edge.
        m_Columns[i].SetBlock(offset, width, Height);
        offset += m_Columns[i].Block.Width;
      }

      if (ColumnLayoutChanged != null)
        ColumnLayoutChanged(this, EventArgs.Empty);
    }
    /// <summary>
    /// Gets the <see cref="System.Drawing.Rectangle"/> of the 0 based <paramref name="index">column</paramref> nested in <see cref="ColumnBar.ColumnCollection"/>
    /// If the <paramref name="index">index</paramref> is out of range an empty rectangle is returned.
    /// </summary>
    /// <param name="index">The index of the column to search for.</param>
    public Rectangle ColumnBlock(int index)
    {
      if (m_Columns == null)
        return Rectangle.Empty;
      if (index < 0 || index > m_Columns.GetUpperBound(0))
        return Rectangle.Empty;
      return m_Columns[index].Block;
    }

    private Pen DarkPen
    {
      get
      {
        if (m_dark_pen == null)
          m_dark_pen = new Pen(SystemColors.ControlDark);
        return m_dark_pen;
      }
    }
    private Pen LightPen
    {
      get
      {
        if (m_light_pen == null)
          m_light_pen = new Pen(SystemColors.ControlLightLight);
        return m_light_pen;
      }
    }
    private void PaintEvent(object sender, PaintEventArgs e)
    {
      // Layout happens once on the first paint. After that it is redone only by the setter, a
      // resize or a drag.
      if (bPerformRedistribute)
        Redistribute();
      bPerformRedistribute = false;

      e.Graphics.Clear(Color.FloralWhite);

      if (ColumnCount > 0)
      {
        using StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;
        format.Trimming = StringTrimming.EllipsisCharacter;
        format.FormatFlags = StringFormatFlags.NoWrap;

        for (int i = 0; i < m_Columns.Length; i++)
        {
          e.Graphics.DrawString(m_Columns[i].Header, Font, SystemBrushes.WindowText, m_Columns[i].Block, format);
          // A two-pixel etched divider goes after every column except the last.
          if (i < (m_Columns.Length - 1))
          {
            e.Graphics.DrawLine(DarkPen, m_Columns[i].Block.Right, m_Columns[i].Block.Top, m_Columns[i].Block.Right, m_Columns[i].Block.Bottom);
            e.Graphics.DrawLine(LightPen, m_Columns[i].Block.Right + 1, m_Columns[i].Block.Top, m_Columns[i].Block.Right + 1, m_Columns[i].Block.Bottom);
          }
        }
      }

      e.Graphics.DrawLine(DarkPen, 0, Height - 1, Width, Height - 1);
    }
    private void SizeChangedEvent(object sender, EventArgs e)
    {
      Redistribute();
      this.Refresh();
    }
    /// <summary>
    /// Returns i for the left edge of column i and i + 1 for its right edge, within 10 px. That
    /// makes 0 the outer left edge and Length the outer right edge. -1 when no columns are set.
    /// </summary>
    private int GetColumnEdgeIndex(int mouseX)
    {
      for (int i = 0; i < ColumnCount; i++)
      {
        Rectangle block = m_Columns[i].Block;

        if (System.Math.Abs(block.Left - mouseX) < 10)
          return i;

        if (System.Math.Abs(m_Columns[i].Block.Right - mouseX) < 10)
          return i + 1;
      }
      return -1;
    }
    private void MouseDownEvent(object sender, MouseEventArgs e)
    {
      m_columnEdgeDragIndex = GetColumnEdgeIndex(e.X);
    }
    private void MouseMoveEvent(object sender, MouseEventArgs e)
    {
      switch (e.Button)
      {
        case MouseButtons.None:
          // With no button held, any pending drag is cleared, so one released outside the control
          // does not resume.
          m_columnEdgeDragIndex = -1;
          int edge = GetColumnEdgeIndex(e.X);
          // Only inner edges can be dragged. The outer edges, 0 and Length, keep the default
          // cursor.
          if (edge > 0 && edge < m_Columns.Length)
          {
            Cursor = Cursors.VSplit;
          }
          else
            Cursor = Cursors.Default;
          break;
        case MouseButtons.Left:
          if (m_columnEdgeDragIndex >= 1 && m_columnEdgeDragIndex < m_Columns.Length)
          {
            //
            // limit the movement.
            //

            MonkeyColumnBarBlock leftNeighbour = m_Columns[m_columnEdgeDragIndex - 1];
            MonkeyColumnBarBlock rightNeighbour = m_Columns[m_columnEdgeDragIndex];

            // The clamp keeps both neighbours at or above their MinWidth.
            int curPos = Rhino.RhinoMath.Clamp(e.X, leftNeighbour.Block.Left + leftNeighbour.MinWidth, rightNeighbour.Block.Right - rightNeighbour.MinWidth);


            // Only the two columns next to the edge change, and their combined width stays the
            // same, so the other columns keep their positions.
            leftNeighbour.SetRelativeWidth(Width, curPos - leftNeighbour.Block.Left);
            rightNeighbour.SetRelativeWidth(Width, rightNeighbour.Block.Right - curPos);


            Redistribute();
            this.Refresh();

          }
          break;
      }
    }
    private void MouseUpEvent(object sender, MouseEventArgs e)
    {
      m_columnEdgeDragIndex = -1;
    }
  }
}
