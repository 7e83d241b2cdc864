/*
 * Shows one recent file as a tile made of a link label with the file name and a panel painted with
 * the file's preview. SetFile stores the path, sets the label, and asks the shared ThumbnailCache
 * for an image through Refresh. Clear resets the tile to an empty white state. The panel's Paint
 * handler draws a pale placeholder when there is no image. Otherwise it copies the cached image
 * into a bitmap the panel's size through ThumbnailCache.DrawImageToImage and frames it in gray.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rhino.UI;

namespace RhinoSplash
{
  partial class Thumbnail : UserControl
  {
    string m_filename = "";
    private Image m_image;

    public Thumbnail()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Unlike the base control, this does not repaint; it only refetches the image for the current
    /// path from the cache.
    /// </summary>
    public override void Refresh()
    {
      m_image = ThumbnailCache.Instance.GetThumbnail(m_filename);
    }

    public void Clear()
    {
      m_image = null;
      m_label.Text = "";
      m_label.Image = null;
      m_filename = "";
      m_image_panel.Invalidate();
      BackColor = Color.White;
    }

    public bool HasData
    {
      get
      {
        // A tile counts as filled when it has a path or an image; ThumbnailView only gives hover
        // color to filled tiles.
        return !String.IsNullOrEmpty(m_filename) || m_image != null;
      }
    }

    public string Filename
    {
      get { return m_filename; }
      set { SetFile(value); }
    }

    public void SetFile(string filename)
    {
      if (String.IsNullOrEmpty(filename))
      {
        Clear();
        return;
      }

      // Setting the same path again returns early, so the cache is not queried twice.
      if (m_filename == filename)
        return;

      m_label.LinkBehavior = LinkBehavior.HoverUnderline;
      m_label.Text = System.IO.Path.GetFileName(filename);

      m_filename = filename;
      Refresh();
    }

    /// <summary>
    /// Returns the panel size less 2 pixels per axis, so a 100x80 panel gives 98x78; ThumbnailView
    /// hands this to the cache as the thumbnail size.
    /// </summary>
    public Size GetImageSize()
    {
      Size sz = m_image_panel.Size;
      sz.Width -= 2;
      sz.Height -= 2;
      return sz;
    }

    private void m_image_panel_Paint(object sender, PaintEventArgs e)
    {
      e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

      Rectangle thumb_rect = m_image_panel.ClientRectangle;
      // Shrinks by one pixel because DrawRectangle's outline spans width+1 pixels, which keeps the
      // frame inside the panel.
      thumb_rect.Width = thumb_rect.Width - 1;
      thumb_rect.Height = thumb_rect.Height - 1;

      if (m_image == null)
      {
        // draw empty thumb
        using (SolidBrush brush = new SolidBrush(Color.FromArgb(250, 250, 250)))
          e.Graphics.FillRectangle(brush, thumb_rect);
        using (Pen pen = new Pen(Color.FromArgb(240, 240, 240), 1))
          e.Graphics.DrawRectangle(pen, thumb_rect);
      }
      else
      {
        // draw generated bitmap thumb
        using Bitmap bitmap = new Bitmap(thumb_rect.Width, thumb_rect.Height);

        Image image = bitmap;
        ThumbnailCache.DrawImageToImage(m_image, ref image);
        e.Graphics.DrawImage(image, thumb_rect.Location);
        using (Pen pen = new Pen(Color.FromArgb(120, 120, 120), 2))
          e.Graphics.DrawRectangle(pen, thumb_rect);
      }
    }

    private void Thumbnail_Load(object sender, EventArgs e)
    {
      Localization.LocalizeForm(this);
    }
  }
}
