using System.Drawing;

namespace RhinoSplash
{
  /// <summary>The splash's colours.</summary>
  static class UiColors
  {
    public static Color Border { get { return Color.DarkGray; } }
    /// <summary>The body's colour, so the active tab opens into it.</summary>
    public static Color ActiveTabColor { get { return Color.White; } }
    public static Color InactiveTabColor { get { return Color.WhiteSmoke; } }
    public static Color TabHoverColor { get { return Color.Gainsboro; } }
    public static Color UpdatesAvailableBackground { get { return Color.FromArgb(255, 253, 235); } }
    public static Color ThumbnailHoverBackground { get { return Color.FromArgb(235, 235, 235); } }
  }
}
