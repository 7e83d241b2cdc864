// Stand-in of the host's math helpers.
using System;

namespace Rhino
{
  public static class RhinoMath
  {
    public static double ToRadians(double degrees) { return degrees * Math.PI / 180.0; }
    public static double ToDegrees(double radians) { return radians * 180.0 / Math.PI; }
    public static int Clamp(int value, int bound1, int bound2)
    {
      return Math.Max(Math.Min(bound1, bound2), Math.Min(Math.Max(bound1, bound2), value));
    }
  }
}
