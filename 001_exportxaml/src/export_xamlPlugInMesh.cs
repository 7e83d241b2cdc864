using System.Linq;
using System.Text;
using System.Xml;
using RMA.Rhino;
using RMA.OpenNURBS;

namespace export_xaml
{
  public partial class export_xamlPlugIn
  {
    /// <summary>
    /// Fills an appended, empty &lt;GeometryModel3D&gt; with the mesh as a MeshGeometry3D (quads split
    /// in two triangles) and the object's material; names it after the object, except inside an
    /// instance definition, where one resource is used many times.
    /// </summary>
    public bool WriteMesh(ref XmlNode GeometryModel3D, ref OnMesh mesh, ref On3dmObjectAttributes attrs, bool bInInstanceDefinition)
    {
      if (null == GeometryModel3D || null == mesh || 0 == mesh.VertexCount())
      {
        return false;
      }

      if (!bInInstanceDefinition && !string.IsNullOrEmpty(attrs.m_name))
      {
        string name = new string(attrs.m_name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
        if (char.IsDigit(name[0]))
        {
          name = "_" + name;
        }
        XmlAttribute nameAtt = xmldoc.CreateAttribute("x:Name", "http://schemas.microsoft.com/winfx/2006/xaml");
        nameAtt.Value = GetUniqueName(ref name);
        GeometryModel3D.Attributes.Append(nameAtt);
      }

      XmlNode geometry = GeometryModel3D.AppendChild(xmldoc.CreateElement("GeometryModel3D.Geometry"));
      XmlNode meshGeometry = geometry.AppendChild(xmldoc.CreateElement("MeshGeometry3D"));

      AppendList(meshGeometry, "Positions", mesh.m_V.Select(p => p.ToString()));
      if (mesh.HasVertexNormals())
      {
        AppendList(meshGeometry, "Normals", mesh.m_N.Select(n => n.ToString()));
      }
      if (mesh.HasTextureCoordinates())
      {
        // WPF's texture space starts at the top, the model's at the bottom.
        AppendList(meshGeometry, "TextureCoordinates", mesh.m_T.Select(t => string.Format("{0},{1}", t.x, 1.0 - t.y)));
      }
      StringBuilder indices = new StringBuilder();
      foreach (OnMeshFace face in mesh.m_F)
      {
        indices.AppendFormat("{0} {1} {2} ", face.vi[0], face.vi[1], face.vi[2]);
        if (face.IsQuad())
        {
          indices.AppendFormat("{0} {1} {2} ", face.vi[0], face.vi[2], face.vi[3]);
        }
      }
      XmlAttribute att = xmldoc.CreateAttribute("TriangleIndices");
      att.Value = indices.ToString().TrimEnd();
      meshGeometry.Attributes.Append(att);

      XmlNode material = GeometryModel3D.AppendChild(xmldoc.CreateElement("GeometryModel3D.Material"));
      IRhinoMaterial mat = ObjectMaterial(attrs);
      return WriteMaterial(ref material, ref mat);
    }

    void AppendList(XmlNode node, string name, System.Collections.Generic.IEnumerable<string> items)
    {
      XmlAttribute att = xmldoc.CreateAttribute(name);
      att.Value = string.Join(" ", items);
      node.Attributes.Append(att);
    }

    /// <summary>The material of the object, or of its layer; the default material when there is none.</summary>
    IRhinoMaterial ObjectMaterial(On3dmObjectAttributes attrs)
    {
      int index = attrs.m_material_index;
      if (attrs.m_material_source == On3dmObjectAttributes.MaterialSource.material_from_layer
          && attrs.m_layer_index >= 0 && attrs.m_layer_index < m_RhinoDoc.m_layer_table.Count)
      {
        index = m_RhinoDoc.m_layer_table[attrs.m_layer_index].m_material_index;
      }
      if (index < 0 || index >= m_RhinoDoc.m_material_table.Count)
      {
        return new IRhinoMaterial();
      }
      return m_RhinoDoc.m_material_table[index];
    }
  }
}
