/*
 * Runs the XAML export plug-in against a document built in memory. Document fills materials,
 * meshes, a block instance and lights, makes the document active and sets the camera location.
 * Export answers the command-line options through RunScript, calls WriteFile on a temporary file
 * and loads the result as XML. Nodes and Attr query by local name, so the checks hold whatever
 * namespace prefixes the writer uses.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using export_xaml;
using RMA.OpenNURBS;
using RMA.Rhino;
using Xunit;

namespace Tests
{
  public class ExportXamlTests
  {
    /// <summary>
    /// A unit square at height z with one four-corner face. Positions 0 to 3 come out as the two
    /// triangles 0 1 2 and 0 2 3.
    /// </summary>
    static OnMesh Quad(double z)
    {
      var mesh = new OnMesh();
      mesh.m_V.AddRange(new[] { new On3dPoint(0, 0, z), new On3dPoint(1, 0, z), new On3dPoint(1, 1, z), new On3dPoint(0, 1, z) });
      mesh.m_F.Add(new OnMeshFace { vi = new[] { 0, 1, 2, 3 } });
      return mesh;
    }

    static On3dmObjectAttributes Attributes(string name, int material)
    {
      // Because the material source is material_from_object, m_material_index picks the material.
      // The block instance passes -1 with a null name.
      return new On3dmObjectAttributes { m_name = name, m_material_index = material, m_material_source = On3dmObjectAttributes.MaterialSource.material_from_object };
    }

    /// <summary>Two meshes of different materials, a block instance and two lights, as the active document, seen from its own camera.</summary>
    static MRhinoDoc Document()
    {
      var doc = new MRhinoDoc();
      // Material 0 is red and material 1 is blue; only material 1 has a shine, and only the
      // ceiling that uses it is checked for a SpecularMaterial.
      doc.m_material_table.Add(new IRhinoMaterial { m_diffuse = new OnColor(255, 0, 0) });
      doc.m_material_table.Add(new IRhinoMaterial { m_diffuse = new OnColor(0, 0, 255), m_shine = 30 });
      // Only the floor is selected, so the selected-mode export must write the floor alone.
      doc.AddObject(new MRhinoObject(Quad(0), Attributes("Floor", 0))).m_selected = true;
      doc.AddObject(new MRhinoObject(Quad(2), Attributes("Ceiling", 1)));
      // The name has an ampersand and spaces, and the test expects it unchanged both as the
      // resource key and inside the StaticResource reference.
      IRhinoInstanceDefinition block = doc.m_instance_definition_table.AddInstanceDefinition("Chair & Table", new[] { new MRhinoObject(Quad(0), Attributes("Seat", 0)) });
      // The translation 5, 6, 7 is expected back as the OffsetX, OffsetY and OffsetZ attributes of
      // the single Matrix3D.
      doc.AddObject(new MRhinoInstanceObject(block, OnXform.Translation(5, 6, 7), Attributes(null, -1)));
      doc.m_light_table.AddLight(new OnLight { m_style = OnLight.light_style.point_light, m_location = new On3dPoint(1, 2, 3) });
      doc.m_light_table.AddLight(new OnLight { m_style = OnLight.light_style.linear_light });   // no XAML light: left out
      // The camera is read from the active view rather than from the document passed to WriteFile,
      // so the active document and the viewport location are both set here.
      RhUtil.RhinoApp().m_active_doc = doc;
      RhUtil.RhinoApp().m_active_view.m_viewport.m_vp.m_location = new On3dPoint(3, -40, 12);
      return doc;
    }

    /// <summary>The host's Export in a script: the options answered at the command line, then WriteFile.</summary>
    static XmlDocument Export(export_xamlPlugIn plugin, MRhinoDoc doc, string options, bool selected = false)
    {
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xaml");
      var flags = new IRhinoFileWriteOptions();
      flags.SetMode(IRhinoFileWriteOptions.ModeFlag.BatchMode, true);
      flags.SetMode(IRhinoFileWriteOptions.ModeFlag.SelectedMode, selected);
      // The options are given by the script before WriteFile runs; _Enter ends the option prompt.
      Rhino.RhinoApp.RunScript("-_Export " + options + " _Enter", false);
      // WriteFile must return 1; any other value fails the test before the file is read.
      Assert.Equal(1, plugin.WriteFile(file, 0, ref doc, ref flags));
      var xml = new XmlDocument();
      xml.Load(file);
      return xml;
    }

    static XmlNode[] Nodes(XmlDocument xml, string name)
    {
      return xml.SelectNodes("//*[local-name()='" + name + "']").Cast<XmlNode>().ToArray();
    }

    static string Attr(XmlNode node, string name)
    {
      // Matches the attribute by its full name, so "x:Key" and "x:Name" must include the prefix.
      // First throws when the attribute is missing.
      return node.Attributes.Cast<XmlAttribute>().First(a => a.Name == name).Value;
    }

    [Fact]
    public void ExportWritesCameraLightsMaterialsMeshesAndInstances()
    {
      var plugin = new export_xamlPlugIn();
      XmlDocument xml = Export(plugin, Document(), "UseRenderMeshes=Yes Rotation=None");

      XmlNode camera = Nodes(xml, "PerspectiveCamera").Single();
      Assert.Equal("3,-40,12", Attr(camera, "Position"));
      Assert.Equal("1,2,3", Attr(Nodes(xml, "PointLight").Single(), "Position"));

      XmlNode[] models = Nodes(xml, "GeometryModel3D");
      // The ?. operator keeps models with no x:Name from throwing.
      XmlNode floor = models.Single(m => m.Attributes["x:Name"]?.Value == "Floor");
      // The seat inside the block is also a square at z 0, so the floor's mesh is picked as the
      // one two levels below the floor model.
      XmlNode mesh = Nodes(xml, "MeshGeometry3D").First(n => n.ParentNode.ParentNode == floor);
      Assert.Equal("0,0,0 1,0,0 1,1,0 0,1,0", Attr(mesh, "Positions"));
      Assert.Equal("0 1 2 0 2 3", Attr(mesh, "TriangleIndices"));
      Assert.Contains("#FF0000", floor.InnerXml);
      XmlNode ceiling = models.Single(m => m.Attributes["x:Name"]?.Value == "Ceiling");
      Assert.Contains("#0000FF", ceiling.InnerXml);
      Assert.Contains("SpecularMaterial", ceiling.InnerXml);

      // The block is written once as a resource, named as is, and placed with its transform.
      XmlNode resource = Nodes(xml, "Model3DGroup").Single(n => n.ParentNode.LocalName == "Page.Resources");
      Assert.Equal("Chair & Table", Attr(resource, "x:Key"));
      XmlNode instance = Nodes(xml, "ModelVisual3D").Single(n => n.Attributes["Content"] != null);
      Assert.Equal("{StaticResource Chair & Table}", Attr(instance, "Content"));
      XmlNode matrix = Nodes(xml, "Matrix3D").Single();
      Assert.Equal(new[] { "5", "6", "7" }, new[] { "OffsetX", "OffsetY", "OffsetZ" }.Select(a => Attr(matrix, a)));
    }

    [Fact]
    public void SelectedModeAndRotationOptionsShapeThePage()
    {
      var plugin = new export_xamlPlugIn();
      XmlDocument xml = Export(plugin, Document(), "UseRenderMeshes=No Rotation=Scrollbars", selected: true);
      Assert.Equal(new[] { "Floor" }, Nodes(xml, "GeometryModel3D").Select(m => m.Attributes["x:Name"]?.Value));
      Assert.Equal(new[] { "xMod", "yMod", "zMod" }, Nodes(xml, "ScrollBar").Select(s => Attr(s, "Name")));
      Assert.Empty(Nodes(xml, "Storyboard"));

      // The same plug-in object is reused, and this script's options replace the earlier selection
      // and scrollbar choices.
      xml = Export(plugin, Document(), "Rotation=Animation RotationAxis=Y");
      Assert.Equal("rotateY", Attr(Nodes(xml, "Storyboard").Single(), "TargetName"));
      Assert.Empty(Nodes(xml, "ScrollBar"));
    }

    [Fact]
    public void OptionsDialogCommandStoresTheOptionsInTheProfile()
    {
      var plugin = new export_xamlPlugIn();
      // The command object is created as the host would create it, so RunScript can find
      // XAMLExportOptionsDialog.
      new export_xamlPlugInOptionsCommand();
      bool ran = Ui.WhileShown(f => f is ExportXamlDlg, f =>
      {
        var dlg = (ExportXamlDlg)f;
        dlg.AddRotationAnimation.Checked = true;
        // The Y axis box must be enabled once AddRotationAnimation is ticked.
        Assert.True(dlg.YAxis.Enabled);
        dlg.YAxis.Checked = true;
        dlg.UseRenderMeshes.Checked = false;
        Ui.Find<Button>(dlg, b => b.Text == "OK").PerformClick();
      }, () => Rhino.RhinoApp.RunScript("XAMLExportOptionsDialog", false));
      Assert.True(ran);

      // The options are saved from the plug-in the dialog changed and loaded into a new one. The
      // export with an empty option string then shows that the Y rotation came through the
      // profile.
      var profile = new MRhinoProfileContext();
      plugin.SaveProfile("export_xaml", ref profile);
      var loaded = new export_xamlPlugIn();
      loaded.LoadProfile("export_xaml", ref profile);
      XmlDocument xml = Export(loaded, Document(), "");
      Assert.Equal("rotateY", Attr(Nodes(xml, "Storyboard").Single(), "TargetName"));
    }
  }
}
