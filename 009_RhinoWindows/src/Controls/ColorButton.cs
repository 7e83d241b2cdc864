using System.Windows.Media;

namespace RhinoWindows.Controls
{
  public static class ColorButton
  {
    /// <summary>Black on a light background, white on a dark one (by perceived luminance).</summary>
    public static Color ForegroundColorFromBackground(Color background)
    {
      double luminance = 0.299 * background.R + 0.587 * background.G + 0.114 * background.B;
      return luminance > 127.5 ? Colors.Black : Colors.White;
    }
  }
}
