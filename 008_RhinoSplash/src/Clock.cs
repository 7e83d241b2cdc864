/*
 * Draws a round gauge: a pie sweeping clockwise from twelve o'clock over PercentFull of a circle,
 * centred in the control and ringed by a 2-pixel outline. Setting either property repaints.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>The licence gauge: a pie of PercentFull in ForeColor inside an OutlineColor ring.</summary>
  class Clock : UserControl
  {
    int m_percent_full;
    Color m_outline_color = Color.DarkGray;

    public Clock()
    {
      // Double buffering avoids flicker, and ResizeRedraw repaints on every resize. The
      // transparent-back-colour style must be on before BackColor is set to Transparent.
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
      BackColor = Color.Transparent;
    }

    /// <summary>0 to 100.</summary>
    public int PercentFull
    {
      get { return m_percent_full; }
      // Clamped, so 150 becomes 100 and -5 becomes 0.
      set { m_percent_full = Math.Max(0, Math.Min(100, value)); Invalidate(); }
    }

    public Color OutlineColor
    {
      get { return m_outline_color; }
      set { m_outline_color = value; Invalidate(); }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      // The 2 pixels keep the 2-pixel pen inside the client area.
      int side = Math.Min(ClientSize.Width, ClientSize.Height) - 2;
      if (side <= 0)
        return;
      var rect = new Rectangle((ClientSize.Width - side) / 2, (ClientSize.Height - side) / 2, side, side);
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      using (var brush = new SolidBrush(ForeColor))
        e.Graphics.FillPie(brush, rect, -90, 360f * m_percent_full / 100);
      using (var pen = new Pen(m_outline_color, 2))
        e.Graphics.DrawEllipse(pen, rect);
    }
  }
}
