// Stand-in of the host's older geometry SDK (RMA.OpenNURBS): plain value holders with the members
// the export plug-in calls. Points and vectors print as "x,y,z" in the invariant culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RMA.OpenNURBS
{
  public class IOn
  {
    public enum object_type { mesh_object, instance_reference }
    public enum mesh_type { render_mesh }
    public enum view_projection { parallel_view, perspective_view }
  }

  public static class OnUtil
  {
    public const double On_PI = Math.PI;
  }

  public class On3dPoint
  {
    public double x, y, z;
    public On3dPoint() { }
    public On3dPoint(double x, double y, double z) { Set(x, y, z); }
    public void Set(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
    }
  }

  public class On3dVector
  {
    public double x, y, z;
    public On3dVector() { }
    public On3dVector(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", x, y, z);
    }
  }

  public class On2dPoint
  {
    public double x, y;
    public On2dPoint(double x, double y) { this.x = x; this.y = y; }
  }

  public class OnBoundingBox
  {
    public On3dPoint m_min, m_max;
    public OnBoundingBox(On3dPoint min, On3dPoint max) { m_min = min; m_max = max; }
    public On3dPoint Center()
    {
      return new On3dPoint((m_min.x + m_max.x) / 2, (m_min.y + m_max.y) / 2, (m_min.z + m_max.z) / 2);
    }
  }

  public interface IOnColor
  {
    int Red();
    int Green();
    int Blue();
    double FractionRed();
    double FractionGreen();
    double FractionBlue();
    /// <summary>0 is opaque, as in the host.</summary>
    double FractionAlpha();
  }

  public class OnColor : IOnColor
  {
    readonly int m_r, m_g, m_b, m_a;
    public OnColor(int red, int green, int blue, int alpha = 0) { m_r = red; m_g = green; m_b = blue; m_a = alpha; }
    public int Red() { return m_r; }
    public int Green() { return m_g; }
    public int Blue() { return m_b; }
    public double FractionRed() { return m_r / 255.0; }
    public double FractionGreen() { return m_g / 255.0; }
    public double FractionBlue() { return m_b / 255.0; }
    public double FractionAlpha() { return m_a / 255.0; }
  }

  public class OnMeshFace
  {
    public int[] vi = new int[4];
    public bool IsQuad() { return vi[2] != vi[3]; }
  }

  public interface IOnMesh
  {
    int VertexCount();
  }

  /// <summary>Vertices, optional normals and texture coordinates per vertex, triangle (vi[2]==vi[3]) and quad faces.</summary>
  public class OnMesh : IOnMesh
  {
    public List<On3dPoint> m_V = new List<On3dPoint>();
    public List<On3dVector> m_N = new List<On3dVector>();
    public List<On2dPoint> m_T = new List<On2dPoint>();
    public List<OnMeshFace> m_F = new List<OnMeshFace>();

    public OnMesh() { }
    public OnMesh(IOnMesh src) { Append(src); }

    public int VertexCount() { return m_V.Count; }
    public bool HasVertexNormals() { return m_N.Count == m_V.Count && m_V.Count > 0; }
    public bool HasTextureCoordinates() { return m_T.Count == m_V.Count && m_V.Count > 0; }

    /// <summary>
    /// Vertices are copied, so a caller may move the appended points without changing the source
    /// mesh. Normals and texture coordinates, though, are added as the same objects the source
    /// holds, whereas the host's append copies every array by value.
    /// </summary>
    public bool Append(IOnMesh other)
    {
      var src = (OnMesh)other;
      bool normals = m_V.Count == 0 ? src.HasVertexNormals() : HasVertexNormals() && src.HasVertexNormals();
      bool texture = m_V.Count == 0 ? src.HasTextureCoordinates() : HasTextureCoordinates() && src.HasTextureCoordinates();
      int offset = m_V.Count;
      m_V.AddRange(src.m_V.Select(p => new On3dPoint(p.x, p.y, p.z)));
      if (normals) m_N.AddRange(src.m_N); else m_N.Clear();
      if (texture) m_T.AddRange(src.m_T); else m_T.Clear();
      foreach (OnMeshFace face in src.m_F)
      {
        var copy = new OnMeshFace();
        for (int i = 0; i < 4; i++)
          copy.vi[i] = face.vi[i] + offset;
        m_F.Add(copy);
      }
      return true;
    }
  }

  public interface IOn3dmObjectAttributes
  {
    string Name { get; }
  }

  public class On3dmObjectAttributes : IOn3dmObjectAttributes
  {
    public enum MaterialSource { material_from_layer, material_from_object }
    public string m_name;
    public int m_layer_index;
    public int m_material_index = -1;
    public MaterialSource m_material_source;

    public On3dmObjectAttributes() { }
    public On3dmObjectAttributes(IOn3dmObjectAttributes src)
    {
      var a = (On3dmObjectAttributes)src;
      m_name = a.m_name;
      m_layer_index = a.m_layer_index;
      m_material_index = a.m_material_index;
      m_material_source = a.m_material_source;
    }

    public string Name { get { return m_name; } }
  }

  public interface IOnXform
  {
    double get_m_xform(int i, int j);
  }

  /// <summary>A 4x4 matrix acting on column vectors; identity when created.</summary>
  public class OnXform : IOnXform
  {
    public double[,] m_xform = new double[4, 4];
    public OnXform() { for (int i = 0; i < 4; i++) m_xform[i, i] = 1; }
    public double get_m_xform(int i, int j) { return m_xform[i, j]; }

    public static OnXform Translation(double dx, double dy, double dz)
    {
      var x = new OnXform();
      x.m_xform[0, 3] = dx; x.m_xform[1, 3] = dy; x.m_xform[2, 3] = dz;
      return x;
    }
  }

  public interface IOnViewport
  {
    IOn.view_projection Projection();
    double FrustumLeft();
    double FrustumRight();
    bool GetCameraAngle(ref double half_diagonal_angle, ref double half_vertical_angle, ref double half_horizontal_angle);
    On3dPoint CameraLocation();
    On3dVector CameraDirection();
    On3dVector CameraUp();
  }

  public class OnViewport : IOnViewport
  {
    public IOn.view_projection m_projection = IOn.view_projection.perspective_view;
    public On3dPoint m_location = new On3dPoint(0, -50, 20);
    public On3dVector m_direction = new On3dVector(0, 1, -0.4);
    public On3dVector m_up = new On3dVector(0, 0, 1);
    public double m_frustum_left = -20, m_frustum_right = 20;
    public double m_half_horizontal_angle = Math.PI / 8, m_half_vertical_angle = Math.PI / 10;

    public IOn.view_projection Projection() { return m_projection; }
    public double FrustumLeft() { return m_frustum_left; }
    public double FrustumRight() { return m_frustum_right; }
    /// <summary>
    /// The half angles are fixed fields, not derived from the frustum as in openNURBS, so they need
    /// not agree with FrustumLeft and FrustumRight. Only the half diagonal is computed, as atan of
    /// sqrt(tan²v + tan²h): for the defaults π/10 and π/8 that is atan(sqrt(0.106 + 0.172)), about
    /// 0.48 radians.
    /// </summary>
    public bool GetCameraAngle(ref double half_diagonal_angle, ref double half_vertical_angle, ref double half_horizontal_angle)
    {
      half_vertical_angle = m_half_vertical_angle;
      half_horizontal_angle = m_half_horizontal_angle;
      half_diagonal_angle = Math.Atan(Math.Sqrt(Math.Pow(Math.Tan(half_vertical_angle), 2) + Math.Pow(Math.Tan(half_horizontal_angle), 2)));
      return true;
    }
    public On3dPoint CameraLocation() { return m_location; }
    public On3dVector CameraDirection() { return m_direction; }
    public On3dVector CameraUp() { return m_up; }
  }

  public interface IOnLight
  {
    IOnColor Diffuse();
    bool IsPointLight();
    bool IsSpotLight();
    bool IsDirectionalLight();
    On3dPoint Location();
    On3dVector Direction();
    On3dVector Attenuation();
    double SpotAngleDegrees();
    double HotSpot();
  }

  public class OnLight : IOnLight
  {
    public enum light_style { point_light, directional_light, spot_light, linear_light }
    public light_style m_style = light_style.directional_light;
    public IOnColor m_diffuse = new OnColor(255, 255, 255);
    public On3dPoint m_location = new On3dPoint(0, 0, 0);
    public On3dVector m_direction = new On3dVector(0, 0, -1);
    public On3dVector m_attenuation = new On3dVector(1, 0, 0);
    public double m_spot_angle = 45, m_hotspot = 0.5;

    public OnLight() { }
    /// <summary>
    /// The copy shares the source's color, point and vector objects, while the host's copy
    /// constructor makes an independent light.
    /// </summary>
    public OnLight(IOnLight src)
    {
      var l = (OnLight)src;
      m_style = l.m_style; m_diffuse = l.m_diffuse; m_location = l.m_location; m_direction = l.m_direction;
      m_attenuation = l.m_attenuation; m_spot_angle = l.m_spot_angle; m_hotspot = l.m_hotspot;
    }

    public IOnColor Diffuse() { return m_diffuse; }
    public bool IsPointLight() { return m_style == light_style.point_light; }
    public bool IsSpotLight() { return m_style == light_style.spot_light; }
    public bool IsDirectionalLight() { return m_style == light_style.directional_light; }
    public On3dPoint Location() { return m_location; }
    public On3dVector Direction() { return m_direction; }
    public On3dVector Attenuation() { return m_attenuation; }
    public double SpotAngleDegrees() { return m_spot_angle; }
    public double HotSpot() { return m_hotspot; }
  }

  public interface IOnMeshParameters { }

  public class OnMeshParameters : IOnMeshParameters
  {
    public OnMeshParameters() { }
    /// <summary>
    /// The stub holds no meshing settings, so the copy carries nothing, whereas the host's mesh
    /// parameters keep tolerance and density settings.
    /// </summary>
    public OnMeshParameters(IOnMeshParameters src) { }
  }

  public class OnCircle
  {
    public On3dPoint m_center;
    public double m_radius;
    public OnCircle(On3dPoint center, double radius) { m_center = center; m_radius = radius; }
  }

  public class OnCylinder
  {
    public OnCircle m_circle;
    public double m_height;
    public OnCylinder(OnCircle circle, double height) { m_circle = circle; m_height = height; }
  }

  public class OnTexture
  {
    public bool m_bOn = true;
    public string m_filename;
  }

  public class OnTextureArray
  {
    readonly List<OnTexture> m_items = new List<OnTexture>();
    public int Count() { return m_items.Count; }
    public OnTexture this[int index] { get { return m_items[index]; } }
    public void Append(OnTexture texture) { m_items.Add(texture); }
  }
}
