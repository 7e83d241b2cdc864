// Stand-in of the host's 3-D point.
namespace Rhino.Geometry
{
  public struct Point3d
  {
    public Point3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public static Point3d Origin { get { return new Point3d(0, 0, 0); } }
    public static bool operator ==(Point3d a, Point3d b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
    public static bool operator !=(Point3d a, Point3d b) { return !(a == b); }
    public override bool Equals(object obj) { return obj is Point3d && this == (Point3d)obj; }
    public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
  }
}
