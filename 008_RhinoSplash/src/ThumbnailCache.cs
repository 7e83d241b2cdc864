/*
 * Keeps one shared cache of preview images read from 3dm files, keyed by file name. It also draws
 * one image into another as a centered crop that fills the target, over a red background and
 * inside a gray border.
 */
using Rhino.FileIO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RhinoSplash
{
  sealed class ThumbnailCache
  {
    static readonly ThumbnailCache instance = new ThumbnailCache();
    public static ThumbnailCache Instance
    {
      get { return instance; }
    }

    ThumbnailCache()
    {
      // Default size only; nothing in this class reads ThumbnailSize.
      ThumbnailSize = new Size(200, 200);
    }

    readonly Dictionary<string, System.Drawing.Image> m_cache = new Dictionary<string, System.Drawing.Image>();

    public System.Drawing.Image GetThumbnail(string filename)
    {
      if (string.IsNullOrWhiteSpace(filename)) return null;
      // The result is cached even when the read returns null, so each file is read at most once
      // until ClearCache is called.
      if (!m_cache.ContainsKey(filename))
      {
        Image image = File3dm.ReadPreviewImage(filename);
        m_cache.Add(filename, image);
      }
      return m_cache[filename];
    }

    public void ClearCache()
    {
      m_cache.Clear();
    }

    /// <summary>
    /// The crop size is the target size multiplied by the source-to-target height ratio when the
    /// source has the wider aspect, otherwise by the width ratio, so the crop matches the target's
    /// aspect and fills it. For example, a 400x200 source drawn into 200x200 has aspect 2 &gt; 1,
    /// so scale = 200/200 = 1, and the 200x200 region starting at x=100 is drawn.
    /// </summary>
    public static void DrawImageToImage(Image src, ref Image dest)
    {
      if (src == null || dest == null) return;
      using var g = Graphics.FromImage(dest);
      var unit = System.Drawing.GraphicsUnit.World;
      RectangleF bounds_src = src.GetBounds(ref unit);
      RectangleF bounds_dest = dest.GetBounds(ref unit);
      if (bounds_src.IsEmpty || bounds_dest.IsEmpty) return;
      var src_aspect = (bounds_src.Width / bounds_src.Height);
      var dst_aspect = (bounds_dest.Width / bounds_dest.Height);
      float scale;
      if (src_aspect > dst_aspect)
        scale = (float)(bounds_src.Height / bounds_dest.Height);
      else
        scale = (float)(bounds_src.Width / bounds_dest.Width);
      var new_size_src = new Size();
      new_size_src.Width = (int)(bounds_dest.Width * scale);
      new_size_src.Height = (int)(bounds_dest.Height * scale);

      g.FillRectangle(Brushes.Red, bounds_dest);
      RectangleF soureceRectangleF = new RectangleF(
        (src.Width - new_size_src.Width)/2,
        (src.Height - new_size_src.Height)/2,
        new_size_src.Width,
        new_size_src.Height);
      RectangleF destRectangleF = new RectangleF(0, 0, dest.Width, dest.Height);
      g.DrawImage(
        src, 
        destRectangleF, 
        soureceRectangleF, 
        System.Drawing.GraphicsUnit.Pixel);
      g.DrawRectangle(new Pen(new SolidBrush(Color.FromArgb(120, 120, 120)), 2), new Rectangle((int)bounds_dest.X, (int)bounds_dest.Y, (int)bounds_dest.Width, (int)bounds_dest.Height));
    }

    public System.Drawing.Size ThumbnailSize { get; set; }
  }
}
