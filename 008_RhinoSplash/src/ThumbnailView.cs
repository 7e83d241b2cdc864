/*
 * Lays out a grid of Thumbnail tiles for recent files and paints them itself into an off-screen
 * bitmap. Construct builds the tiles once, then SizeGrid moves them 1000 pixels up and left out of
 * sight and sets ThumbnailCache's image size from them. The Paint handler draws each hidden tile
 * back with the 1000 added. GetThumbnailUnderPoint shifts mouse points the same way to drive hover
 * color, and clicks pass a tile's file to SplashController.Commands.OpenFile. SetFiles fills tiles
 * in order with files that exist and clears the rest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rhino.UI;

namespace RhinoSplash
{
  partial class ThumbnailView : UserControl
  {
    const int x_thumbnail_count = 4;
    const int y_thumbnail_count = 2;

    private readonly List<Thumbnail> m_thumbs = new List<Thumbnail>();

    private Bitmap m_bmp;
    int m_transparency = 255;
    readonly Timer m_fade_timer = new Timer();
    private int m_fade_marker;

    public ThumbnailView()
    {
      InitializeComponent();
    }

    public bool Constructed { get; private set; }

    public void Construct()
    {
      // Guards against subscribing handlers twice and adding a second set of tiles.
      if (Constructed)
        return;

      Constructed = true;
      SizeChanged += ThumbnailPanel_SizeChanged;
      DoubleBuffered = true;

      m_fade_timer.Interval = 50;
      m_fade_timer.Tick += m_fade_timer_Tick;

      // CreateGrid must run first, since SizeGrid indexes into m_thumbs and only CreateGrid fills
      // it.
      CreateGrid();
      SizeGrid();
    }

    void m_fade_timer_Tick(object sender, EventArgs e)
    {
      m_fade_timer.Interval = 50;
      if (m_fade_marker > 255)
      {
        m_fade_timer.Stop();
      }
      m_fade_marker += 10;

      // Eases along a quarter circle: at marker 10, sqrt(65025 - 245*245) = sqrt(5000) = 70, so
      // the inverted value is 185; at marker 255 the square root is 255 and the result is 0.
      m_transparency = (int)(Math.Sqrt(255.0 * 255.0 - (255 - m_fade_marker) * (255 - m_fade_marker)));
      // Once the marker passes 255, (255 - marker) grows again, so the value is clamped before it
      // is inverted.
      if (m_transparency > 255)
        m_transparency = 255;
      if (m_transparency < 0)
        m_transparency = 0;
      m_transparency = 255 - m_transparency;
      Invalidate();
    }

    void ThumbnailPanel_SizeChanged(object sender, EventArgs e)
    {
      SizeGrid();
      Invalidate();
    }

    public void SizeGrid()
    {
      // Four columns share the width minus three 5-pixel gaps, so a 420-pixel client gives (420 -
      // 15) / 4 = 101 per tile; rows use one gap in the same way.
      int tile_width = (ClientRectangle.Width - ((x_thumbnail_count - 1)*5))/x_thumbnail_count;
      int tile_height = ((ClientRectangle.Height - ((y_thumbnail_count - 1)*5))/y_thumbnail_count);

      int top = 0;
      int left = 0;

      // The old off-screen bitmap is disposed before it is replaced with one that matches the new
      // client size.
      if (m_bmp != null)
        m_bmp.Dispose();
      m_bmp = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);

      for (int i = 0; i <= x_thumbnail_count*y_thumbnail_count; i++)
      {
        if ((i%x_thumbnail_count == 0) && (i > 0))
        {
          top = top + tile_height + 5;
          left = 0;
        }
        Thumbnail thumbnail = m_thumbs[i];
        // Tiles are parked 1000 pixels to the upper left so they never show as child controls;
        // Paint and GetThumbnailUnderPoint add and subtract that same offset.
        thumbnail.Location = new Point(left - 1000, top - 1000);
        thumbnail.Width = tile_width;
        thumbnail.Height = tile_height;
        left += (tile_width + 5);
      }

      // The cache size follows the first tile's image area, and images cached at the old size are
      // dropped before each tile reloads.
      ThumbnailCache.Instance.ThumbnailSize = m_thumbs[0].GetImageSize();
      ThumbnailCache.Instance.ClearCache();

      foreach (Thumbnail thumbnail in m_thumbs)
      {
        thumbnail.Refresh();
      }
    }

    private void CreateGrid()
    {
      int tile_width = (ClientRectangle.Width - ((x_thumbnail_count - 1)*5))/x_thumbnail_count;
      int tile_height = (ClientRectangle.Height - ((y_thumbnail_count - 1)*5))/y_thumbnail_count;

      int top = 0;
      int left = 0;
      for (int i = 0; i <= x_thumbnail_count*y_thumbnail_count; i++)
      {
        Thumbnail thumbnail = new Thumbnail();
        m_thumbs.Add(thumbnail);
        Controls.Add(thumbnail);

        if ((i%x_thumbnail_count == 0) && (i > 0))
        {
          top = top + tile_height + 5;
          left = 0;
        }

        thumbnail.Location = new Point(left, top);
        thumbnail.Width = tile_width;
        thumbnail.Height = tile_height;
        left += (tile_width + 5);
      }
      ThumbnailCache.Instance.ThumbnailSize = m_thumbs[0].GetImageSize();
    }

    private List<Thumbnail> Thumbnails
    {
      get { return m_thumbs; }
    }

    private void ConvertToGrayscale(ref Bitmap source)
    {
      // The outer loop walks rows and the inner loop walks columns, so GetPixel and SetPixel take
      // (column, row).
      for (int x = 0; x < source.Height; x++)
      {
        for (int y = 0; y < source.Width; y++)
        {
          Color pixel = source.GetPixel(y, x);
          // Weighted luminance: pure red (255, 0, 0) gives 255 * 0.3 = 76.5, truncated to gray 76;
          // alpha becomes opaque.
          int intensity = (int)((pixel.R * .3) + (pixel.G * .59) + (pixel.B * .11));
          source.SetPixel(y, x, Color.FromArgb(intensity, intensity, intensity));
        }
      }
    }

    private void ThumbnailPanel_Paint(object sender, PaintEventArgs e)
    {
      if (DesignMode || m_bmp == null)
        return;

      using Graphics g = Graphics.FromImage(m_bmp);
      Rectangle background = new Rectangle(0, 0, m_bmp.Width, m_bmp.Height);
      g.FillRectangle(Brushes.White, background);

      foreach (Thumbnail thumbnail in m_thumbs)
      {
        // Draws each tile's own surface into a 300 by 300 target at its on-screen position,
        // undoing the parking offset.
        thumbnail.DrawToBitmap(m_bmp, new Rectangle(thumbnail.Location.X + 1000, thumbnail.Location.Y + 1000, 300, 300));
        // Mono draws a control without its children: the tile's name and picture are drawn each.
        foreach (Control part in thumbnail.Controls)
          part.DrawToBitmap(m_bmp, new Rectangle(thumbnail.Location.X + 1000 + part.Left, thumbnail.Location.Y + 1000 + part.Top, part.Width, part.Height));
      }

      // A disabled view is turned to grayscale and then lightened with a half-transparent white
      // wash before it reaches the screen.
      if (!Enabled)
      {
        ConvertToGrayscale(ref m_bmp);
        using (SolidBrush wash = new SolidBrush(Color.FromArgb(128, 255, 255, 255)))
          g.FillRectangle(wash, background);
      }
      e.Graphics.DrawImage(m_bmp, 0, 0);
    }


    private void ThumbnailPanel_MouseMove(object sender, MouseEventArgs e)
    {
      int thumbIndex = GetThumbnailUnderPoint(e.Location);
      SelectThumbnail(thumbIndex);
    }

    private void ThumbnailPanel_MouseLeave(object sender, EventArgs e)
    {
      // Resets every hover-colored tile to white and invalidates once any tile has changed.
      bool refresh_needed = false;
      foreach (Thumbnail thumbnail in m_thumbs)
      {
        if (thumbnail.BackColor != Color.White)
        {
          thumbnail.BackColor = Color.White;
          refresh_needed = true;
        }

        if (refresh_needed)
          Invalidate();
      }
    }

    public void SetFiles(IEnumerable<string> FileList)
    {
      var fd = FileList.GetEnumerator();
      int i = 0;
      // Missing files are skipped without using up a slot, so slots fill in order with existing
      // files only; the second loop clears any slots left over.
      while (i <= x_thumbnail_count*y_thumbnail_count && fd.MoveNext())
      {
        if (File.Exists(fd.Current))
        {
          Thumbnails[i].SetFile(fd.Current);
          i++;
        }
      }
      while (i < Thumbnails.Count)
      {
        Thumbnails[i].Clear();
        i++;
      }
    }

    int GetThumbnailUnderPoint(Point pt)
    {
      Point pt2 = pt;
      // Moves the point into the parked tile coordinates; returns -1 over gaps or outside every
      // tile.
      pt2.Offset(-1000, -1000);
      for (int i = 0; i < m_thumbs.Count; i++)
      {
        Thumbnail thumb = m_thumbs[i];
        Rectangle bounds = new Rectangle(thumb.Location, new Size(thumb.Width, thumb.Height));
        if (bounds.Contains(pt2))
          return i;
      }
      return -1;
    }

    void SelectThumbnail(int SelectedIndex)
    {
      Color background = UiColors.ThumbnailHoverBackground;
      bool refresh_needed = false;

      for (int i = 0; i < m_thumbs.Count; i++)
      {
        Thumbnail thumb = m_thumbs[i];
        if (i == SelectedIndex)
        {
          // Only a filled tile takes the hover color, so empty tiles stay white under the mouse.
          if (thumb.HasData && thumb.BackColor != background)
          {
            thumb.BackColor = background;
            refresh_needed = true;
          }
        }
        else
        {
          if (thumb.BackColor != Color.White)
          {
            thumb.BackColor = Color.White;
            refresh_needed = true;
          }
        }
        if (refresh_needed)
          Invalidate();
      }
    }

    private void ThumbnailView_Click(object sender, EventArgs e)
    {
      Program.DebugTrace("ThumbnailView_Click");
      // Click carries no coordinates, so the cursor's screen position is mapped into client space.
      Point location = PointToClient(Cursor.Position);
      int idx = GetThumbnailUnderPoint(location);
      if (idx > -1)
      {
        SelectThumbnail(idx);
        // Tiles without a path are selected but open nothing.
        if (m_thumbs[idx] != null && !string.IsNullOrEmpty(m_thumbs[idx].Filename))
          SplashController.Commands.OpenFile(m_thumbs[idx].Filename);
      }
    }

    private void ThumbnailView_Load(object sender, EventArgs e)
    {
      Localization.LocalizeForm(this);
    }
  }
}
