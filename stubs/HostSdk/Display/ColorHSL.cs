// Stand-in of the host's HSL colour (the conversions of System.Drawing's HSL model).
using System;
using System.Drawing;

namespace Rhino.Display
{
  public class ColorHSL
  {
    double m_l;

    public ColorHSL(Color color)
    {
      A = color.A / 255.0;
      H = color.GetHue() / 360.0;
      S = color.GetSaturation();
      m_l = color.GetBrightness();
    }

    public double A { get; set; }
    public double H { get; set; }
    public double S { get; set; }
    /// <summary>Lightness, kept within 0..1.</summary>
    public double L { get { return m_l; } set { m_l = Math.Max(0, Math.Min(1, value)); } }

    public Color ToArgbColor()
    {
      double q = m_l < 0.5 ? m_l * (1 + S) : m_l + S - m_l * S, p = 2 * m_l - q;
      Func<double, int> channel = t =>
      {
        t = t < 0 ? t + 1 : t > 1 ? t - 1 : t;
        double v = t < 1 / 6.0 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2 / 3.0 ? p + (q - p) * (2 / 3.0 - t) * 6 : p;
        return (int)Math.Round(v * 255);
      };
      return Color.FromArgb((int)Math.Round(A * 255), channel(H + 1 / 3.0), channel(H), channel(H - 1 / 3.0));
    }
  }
}
