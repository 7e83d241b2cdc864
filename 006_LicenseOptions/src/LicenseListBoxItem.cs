/*
 * Holds one license status and paints it as a list row: the product icon with a coloured state
 * dot, then three text lines for the title, the serial number and the license state. Row height
 * and line height are static: they are measured from the first Graphics and list font seen and
 * then shared by every item. Draw relies on its parent for selection state, font and the
 * selected-state brushes. The constructor puts a shared 32 by 32 plugin icon on a status that has
 * none, so Draw has an icon to paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Rhino.PlugIns;
using Rhino.UI;

namespace LicenseOptions
{
  class LicenseListBoxItem
  {
    /// <summary>
    /// Shared fallback icon, created by the first constructor call that finds it missing.
    /// </summary>
    static Icon m_default_icon;

    static Padding m_padding = new Padding(5);
    /// <summary>
    /// Each row holds three text lines; both the height computed below and Draw's layout depend on
    /// this count.
    /// </summary>
    static int m_line_count = 3;
    static int m_item_height = -1;
    static int m_line_height = -1;

    public LicenseListBoxItem(LicenseStatus status)
    {
      if (null == m_default_icon)
      { 
        m_default_icon = new Icon(Properties.Resources.plugin, new Size(32, 32));
      }

      m_status = status;
      // The fallback is assigned onto the status itself, so Draw does not need a null check.
      if (m_status.ProductIcon == null) 
        m_status.ProductIcon = (Icon) m_default_icon;
    }

    public LicenseStatus LicenseStatus { get { return m_status; } }

    /// <summary>
    /// Example: a 15 pixel line gives 15 * 3 + 5 + 5 = 55 pixels. The result is cached after the
    /// first call, so a later font change does not alter it.
    /// </summary>
    public static int MeasureItemHeight(Graphics g, LicenseListBox parent)
    {
      if (m_item_height < 1)
        m_item_height = MeasureLineHeight(g, parent) * m_line_count + m_padding.Top + m_padding.Bottom;

      return m_item_height;
    }

    public static int MeasureLineHeight(Graphics g, LicenseListBox parent)
    {
      if(m_line_height < 1)
      {
        var font = parent.Font;
        // Height of a sample string in the list font, truncated to whole pixels and kept for all
        // later calls.
        m_line_height = (int)g.MeasureString("Wg", font).Height;
      }

      return m_line_height;
    }

    LicenseStatus m_status;

    public void Draw(DrawItemEventArgs e, LicenseListBox parent, bool designmode)
    {
      if (designmode) return;
      
      // Selection is read from the parent's SelectedItems rather than from the draw-state flags.
      var isSelected = parent.SelectedItems.Contains(this);

      // Draw background
      Brush fill_brush;
      
      // Fill in background
      if (isSelected)
        fill_brush = parent.GetSelectedFillBrush();
      else
        fill_brush = SystemBrushes.Window;

      
      
      // The path covers exactly e.Bounds and is disposed at the end of Draw.
      var border_path = DrawBorder(e);
      e.Graphics.FillPath(fill_brush, border_path);

      var b = e.Bounds;
      // The 32 pixel icon sits 5 pixels in from the row's top-left corner, matching the padding.
      var icon_rect = new Rectangle(b.Left + 5, e.Bounds.Top + 5, 32, 32);
      e.Graphics.DrawIcon(m_status.ProductIcon, icon_rect);

      var alpha = 255;

      // An 8 pixel dot sits along the icon's bottom edge: green on the left for NetworkCheckedOut, yellow
      // in the centre for NetworkLoanedOut, red on the right for Network, and none for Standalone.
      switch (m_status.LicenseType)
      {
        case LicenseType.NetworkCheckedOut:
          using (var dot = new SolidBrush(Color.FromArgb(alpha, Color.LawnGreen)))
            DrawCircle(new Rectangle(icon_rect.Left + 2, icon_rect.Bottom - 10, 8, 8), dot, e.Graphics);
          break;
        case LicenseType.Standalone:
          break;
        case LicenseType.NetworkLoanedOut:
          using (var dot = new SolidBrush(Color.FromArgb(alpha, Color.Yellow)))
            DrawCircle(new Rectangle((icon_rect.Left + icon_rect.Width / 2) - 4, icon_rect.Bottom - 10, 8, 8), dot, e.Graphics);
          break;
        case LicenseType.Network:
          using (var dot = new SolidBrush(Color.FromArgb(alpha, Color.Red)))
            DrawCircle(new Rectangle(icon_rect.Right - 10, icon_rect.Bottom - 10, 8, 8), dot, e.Graphics);
          break;

      }

      var font = parent.Font;
      using var bold_font = new Font(font, FontStyle.Bold);

      if (designmode || font == null) font = new Font( "Arial", 8.25F);

      var line_height = MeasureLineHeight(e.Graphics, parent);

      // Draw the product name and version (bold)
      var line_rect = e.Bounds;
      int old_top = line_rect.Top + m_padding.Top;
      int new_top = old_top + line_height;
      // Text starts to the right of the icon at Left + 32 + 5 + 5, e.g. 42 pixels in for a row at
      // x = 0. Each line is line_height tall, and each following line is offset by the same
      // amount.
      line_rect = new Rectangle(e.Bounds.Left + icon_rect.Width + m_padding.Left + m_padding.Left, old_top, e.Bounds.Right - icon_rect.Width - m_padding.Right, line_height);
      var brush = Brushes.Black;
      if (isSelected)
        brush = parent.GetSelectedTextBrush();

      e.Graphics.MeasureString(m_status.LicenseTitle, bold_font);

      e.Graphics.DrawString(m_status.LicenseTitle, bold_font, brush, line_rect);

      // Draw the serial number in regular font
      var second_line_rect = line_rect;
      second_line_rect.Offset(0, line_height);
      e.Graphics.DrawString(string.Format(Localization.LocalizeString("Serial Number: {0}", 1), m_status.SerialNumber), font, brush, second_line_rect);

      var third_line_rect = second_line_rect;
      third_line_rect.Offset(0, line_height);
      // The third line names the state; any other license type leaves it blank.
      switch (m_status.LicenseType)
      {
        case LicenseType.Network:
          e.Graphics.DrawString(Localization.LocalizeString("Zoo: License Released", 2), font, brush, third_line_rect);
          break;
        case LicenseType.NetworkCheckedOut:
          string msg;
          if (m_status.CheckOutExpirationDate.HasValue)
            msg = string.Format(Localization.LocalizeString("Zoo: License Checked Out Until {0}", 3), m_status.CheckOutExpirationDate.Value.ToShortDateString());
          else
            msg = Localization.LocalizeString("Zoo: License Checked Out Indefinitely", 4);

          e.Graphics.DrawString(msg, font, brush, third_line_rect);
          break;
        case LicenseType.NetworkLoanedOut:
          e.Graphics.DrawString(Localization.LocalizeString("Zoo: License In Use", 5), font, brush, third_line_rect);
          break;
        case LicenseType.Standalone:
          e.Graphics.DrawString(Localization.LocalizeString("Standalone License", 6), font, brush, third_line_rect);
          break;
      }

      // Unselected rows get a light grey separator along the bottom edge, inset 4 pixels at each
      // end.
      if (!isSelected)
        e.Graphics.DrawLine(Pens.LightGray, new Point(e.Bounds.Left + 4, e.Bounds.Bottom), new Point(e.Bounds.Right - 4, e.Bounds.Bottom));

      // Release resources
      border_path.Dispose();
    }

    /// <summary>
    /// A square with the smaller side, anchored at the top-left; e.g. 8 by 10 gives 8 by 8.
    /// </summary>
    RectangleF GetLargestSquare(Rectangle bounds)
    {
      return new RectangleF(bounds.X, bounds.Y, Math.Min(bounds.Width, bounds.Height), Math.Min(bounds.Width, bounds.Height));
    }

    /// <summary>
    /// Fills, then outlines in gray, so the outline sits over the fill's edge.
    /// </summary>
    void DrawCircle(Rectangle bounds, Brush brush, Graphics g)
    {
      g.FillEllipse(brush, GetLargestSquare(bounds));
      g.DrawEllipse(Pens.Gray, GetLargestSquare(bounds));

    }

    void DrawSquare(Rectangle bounds, Brush brush, Graphics g)
    {
      var lsr = GetLargestSquare(bounds);
      g.FillRectangle(brush, lsr);
      g.DrawRectangle(Pens.Gray, lsr.X, lsr.Y, lsr.Width, lsr.Height);
    }

    /// <summary>
    /// Builds an equilateral triangle whose side equals the square's side. For an 8 pixel square
    /// the height is 8 * sin 60 ≈ 6.93, which leaves dist ≈ 0.54 above and below, so the triangle
    /// is centred vertically.
    /// </summary>
    void DrawTriangle(Rectangle bounds, Brush brush, Graphics g)
    {
      var lsr = GetLargestSquare(bounds);
      const double angle = 60.0 * (Math.PI / 180.0);
      var opposite = lsr.Height * (float)Math.Sin(angle);
      var dist = (lsr.Height - opposite) / 2f;
      var path = new GraphicsPath();
      path.AddLine(lsr.Left, lsr.Bottom - dist, lsr.Left + lsr.Width / 2, lsr.Top + dist);
      path.AddLine(lsr.Left + lsr.Width / 2, lsr.Top + dist, lsr.Right, lsr.Bottom - dist);
      path.AddLine(lsr.Right, lsr.Bottom - dist, lsr.Left, lsr.Bottom - dist);

      g.FillPath(brush, path);
      g.DrawPath(Pens.Gray, path);
    }

    /// <summary>
    /// Draws a 3 pixel gray X, then a 2 pixel X in the given brush inset by one pixel, so the gray
    /// shows as an outline.
    /// </summary>
    void DrawLetterX(Rectangle bounds, Brush brush, Graphics g)
    {

      var lsr = GetLargestSquare(bounds);
      var outer_pen = new Pen(Color.Gray, 3);
      g.DrawLine(outer_pen, lsr.X, lsr.Top, lsr.Right,lsr.Bottom);
      g.DrawLine(outer_pen, lsr.X, lsr.Bottom, lsr.Right, lsr.Top);

      var inner_pen = new Pen(brush, 2);
      g.DrawLine(inner_pen, lsr.X+1, lsr.Top+1, lsr.Right-1, lsr.Bottom-1);
      g.DrawLine(inner_pen, lsr.X+1, lsr.Bottom-1, lsr.Right-1, lsr.Top+1);
    }

    protected GraphicsPath DrawBorder(DrawItemEventArgs e)
    {
      var rect = e.Bounds;
      var border_path = new GraphicsPath();
      border_path.AddRectangle(rect);
      return border_path;
    }
  }
}
