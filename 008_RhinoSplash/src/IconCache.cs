using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace RhinoSplash
{
  /// <summary>The icon of a file's type, looked up once per extension.</summary>
  class IconCache
  {
    public enum IconSize { Small, Large }

    readonly Dictionary<string, Image> m_icons = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);

    /// <summary>16×16 (or 32×32) icon of the file's type; null when the system has none.</summary>
    public Image IconFromFilename(string filename, IconSize size)
    {
      string key = Path.GetExtension(filename) + size;
      Image image;
      lock (m_icons)
      {
        if (m_icons.TryGetValue(key, out image))
          return image;
      }
      try
      {
        using (Icon icon = Icon.ExtractAssociatedIcon(filename))
        {
          int side = size == IconSize.Small ? 16 : 32;
          image = icon == null ? null : new Bitmap(icon.ToBitmap(), side, side);
        }
      }
      catch (Exception)
      {
        image = null;
      }
      lock (m_icons)
        m_icons[key] = image;
      return image;
    }
  }
}
