/*
 * Owner-drawn list box for license rows. It measures and paints no row itself: it hands measuring
 * to LicenseListBoxItem's static helpers and painting to each row's Draw, passing itself so rows
 * can read its font, its selection and its shared brushes. The two selection brushes are created
 * lazily on first request, reused by all rows and released in Dispose. A selection change repaints
 * the whole list and then raises SelectedItemsChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Rhino.Display;

namespace LicenseOptions
{
  class LicenseListBox : ListBox
  {
    public LicenseListBox()
    {
      // Variable mode makes WinForms call OnMeasureItem for each row, but every row still gets the
      // same cached height.
      DrawMode = DrawMode.OwnerDrawVariable;
      DoubleBuffered = true;
    }

    #region Events

    EventHandler m_selected_items_changed;

    /// <summary>
    /// Fires when the selection changes. Do not use the built-in ListBox.SelectedItemChanged event; it is too unreliable.
    /// </summary>
    public event EventHandler SelectedItemsChanged
    {
      add { m_selected_items_changed += value; }
      remove { m_selected_items_changed -= value; }
    }

    #endregion

    #region Brushes

    Brush m_selected_fill_brush;
    Brush m_selected_text_brush;

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (null != m_selected_fill_brush)
      {
        m_selected_fill_brush.Dispose();
        m_selected_fill_brush = null;
      }

      if (null != m_selected_text_brush)
      {
        m_selected_text_brush.Dispose();
        m_selected_text_brush = null;
      }
    }

    /// <summary>
    /// The whole list is repainted because selection changes each row's fill, its text brush and
    /// its separator line. The base method is not called, so the inherited SelectedIndexChanged
    /// event is not raised from here.
    /// </summary>
    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      Invalidate();

      if (m_selected_items_changed != null)
        m_selected_items_changed(this, e);
    }

    public Brush GetSelectedFillBrush()
    {
      if(null == m_selected_fill_brush)
      {
        // The gradient spans a fixed 500 by 200 rectangle at 12 degrees, not each row's bounds, so
        // one brush instance serves every row.
        var fd_brush_rect = new Rectangle(0, 0, 500, 200);

        var base_color = SystemColors.Highlight;
        var new_color_hsl = new ColorHSL(base_color);
        new_color_hsl.L *= 1.3;

        var new_brush = new LinearGradientBrush(fd_brush_rect, base_color, new_color_hsl.ToArgbColor(), 12.0f, true);
        m_selected_fill_brush = new_brush;
      }

      return m_selected_fill_brush;
    }

    public Brush GetSelectedTextBrush()
    {
      if (null == m_selected_text_brush)
      {
        m_selected_text_brush = new SolidBrush(SystemColors.HighlightText);
      }

      return m_selected_text_brush;
    }

    #endregion

    protected override void OnMeasureItem(MeasureItemEventArgs e)
    {
      base.OnMeasureItem(e);

      e.ItemHeight = LicenseListBoxItem.MeasureItemHeight(e.Graphics, this);
      e.ItemWidth = Width;
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
      // Index is -1 when WinForms draws an empty list. Items that are not LicenseListBoxItem are
      // left unpainted.
      if (0 > e.Index || Items.Count <= e.Index) return;

      var item = Items[e.Index] as LicenseListBoxItem;
      if (null == item) return;

      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
      
      item.Draw(e, this, DesignMode);
    }
  }
}
