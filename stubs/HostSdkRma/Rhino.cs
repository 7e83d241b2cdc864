// Stand-in of the host's older application SDK (RMA.Rhino): a document that the host part fills
// (mesh objects, instance definitions, lights, materials, layers, a viewport, properties), the
// export plug-in and test-command base classes, profile contexts and meshing helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using RMA.OpenNURBS;

namespace RMA.Rhino
{
  public class IRhinoCommand
  {
    public enum result { success }
  }

  public class IRhinoCommandContext
  {
  }

  /// <summary>
  /// A test command; the host creates one of every such class in a plug-in assembly, and it
  /// registers itself at the host's command line like the newer SDK's commands.
  /// </summary>
  public abstract class MRhinoTestCommand : global::Rhino.Commands.Command
  {
    public bool UseExceptionHandling { get; set; }
    public abstract Guid CommandUUID();
    public abstract string EnglishCommandName();
    public abstract IRhinoCommand.result RunCommand(IRhinoCommandContext context);

    public override string EnglishName { get { return EnglishCommandName(); } }

    protected override global::Rhino.Commands.Result RunCommand(global::Rhino.RhinoDoc doc, global::Rhino.Commands.RunMode mode)
    {
      return (global::Rhino.Commands.Result)RunCommand(new IRhinoCommandContext());
    }
  }

  public class MRhinoMeshDensity
  {
    public int m_around = 4;
    public int m_vertical = 1;
  }

  /// <summary>
  /// The plug-ins' settings, kept between runs in the user's registry (under Mono, the files of
  /// MONO_REGISTRY_PATH), a key for each section.
  /// </summary>
  public class MRhinoProfileContext
  {
    const string Root = @"Software\TelteRa\Rhinoceros\5.0x64\Profile\";

    static string Load(string section, string entry)
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Root + section))
        return key == null ? null : key.GetValue(entry) as string;
    }

    static void Save(string section, string entry, object value)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Root + section))
        key.SetValue(entry, value.ToString());
    }

    public bool LoadProfileBool(string section, string entry, ref bool value)
    {
      string text = Load(section, entry);
      if (text == null)
        return false;
      value = bool.Parse(text);
      return true;
    }

    public bool LoadProfileInt(string section, string entry, ref int value)
    {
      string text = Load(section, entry);
      if (text == null)
        return false;
      value = int.Parse(text);
      return true;
    }

    public void SaveProfileBool(string section, string entry, bool value) { Save(section, entry, value); }
    public void SaveProfileInt(string section, string entry, int value) { Save(section, entry, value); }
  }

  /// <summary>A file type an export plug-in adds to the host's Export dialog (which is not here).</summary>
  public class MRhinoFileType
  {
    /// <summary>
    /// The plug-in id, description and extension are dropped, while the host keeps them to list the
    /// type in its file dialogs.
    /// </summary>
    public MRhinoFileType(Guid pluginId, string description, string extension) { }
  }

  public class ArrayMRhinoFileType : List<MRhinoFileType>
  {
    public void Append(MRhinoFileType fileType) { Add(fileType); }
  }

  public class IRhinoFileWriteOptions
  {
    public enum ModeFlag { SelectedMode, BatchMode }
    readonly HashSet<ModeFlag> m_modes = new HashSet<ModeFlag>();
    public bool Mode(ModeFlag flag) { return m_modes.Contains(flag); }
    public void SetMode(ModeFlag flag, bool on) { if (on) m_modes.Add(flag); else m_modes.Remove(flag); }
  }

  public abstract class MRhinoPlugIn
  {
    public abstract Guid PlugInID();
    public abstract string PlugInName();
    public abstract string PlugInVersion();
    public virtual int OnLoadPlugIn() { return 1; }
    public virtual void OnUnloadPlugIn() { }
    public virtual void LoadProfile(string lpszSection, ref MRhinoProfileContext pc) { }
    public virtual void SaveProfile(string lpszSection, ref MRhinoProfileContext pc) { }
  }

  public abstract class MRhinoFileExportPlugIn : MRhinoPlugIn
  {
    public abstract void AddFileType(ref ArrayMRhinoFileType ext_list, ref IRhinoFileWriteOptions opts);
    public abstract int WriteFile(string lpsFileName, int index, ref MRhinoDoc doc, ref IRhinoFileWriteOptions options);
  }

  /// <summary>A document object: a mesh with its attributes; its render mesh is made by CreateMeshes.</summary>
  public class IRhinoObject
  {
    static uint s_serial;
    public uint m_runtime_object_serial_number = ++s_serial;
    protected OnMesh m_geometry;
    protected OnMesh m_render_mesh;
    protected On3dmObjectAttributes m_attributes;

    public virtual IOn.object_type ObjectType() { return IOn.object_type.mesh_object; }
    public IOn3dmObjectAttributes Attributes() { return m_attributes; }

    public int GetMeshes(IOn.mesh_type type, out IOnMesh[] meshes)
    {
      meshes = m_render_mesh == null ? null : new IOnMesh[] { m_render_mesh };
      return meshes == null ? 0 : 1;
    }

    /// <summary>The object's mesh, as the host meshes it for display.</summary>
    internal virtual IEnumerable<OnMesh> Mesh()
    {
      yield return new OnMesh(m_geometry);
    }
  }

  public class MRhinoObject : IRhinoObject
  {
    public bool m_selected;

    protected MRhinoObject() { }

    public MRhinoObject(OnMesh geometry, On3dmObjectAttributes attributes)
    {
      m_geometry = geometry;
      m_attributes = attributes;
    }

    public int IsSelected() { return m_selected ? 1 : 0; }

    /// <summary>
    /// The parameters are ignored: the render mesh is a copy of the stored mesh, where the host
    /// meshes the object's geometry by these settings. Until this is called, GetMeshes gives no
    /// mesh.
    /// </summary>
    public int CreateMeshes(IOn.mesh_type type, IOnMeshParameters parameters)
    {
      if (m_geometry == null)
        return 0;
      m_render_mesh = new OnMesh(m_geometry);
      return 1;
    }
  }

  public class IRhinoInstanceObject : MRhinoObject
  {
    protected IRhinoInstanceDefinition m_definition;
    protected OnXform m_xform;

    public override IOn.object_type ObjectType() { return IOn.object_type.instance_reference; }
    public IRhinoInstanceDefinition InstanceDefinition() { return m_definition; }
    public IOnXform InstanceXform() { return m_xform; }

    internal override IEnumerable<OnMesh> Mesh()
    {
      foreach (IRhinoObject member in m_definition.m_objects)
        foreach (OnMesh mesh in member.Mesh())
        {
          foreach (On3dPoint v in mesh.m_V)
          {
            double x = v.x, y = v.y, z = v.z;
            // Only the top three rows are applied and no division by the bottom row follows, which
            // the host's point transform does for a projective matrix. The points changed belong
            // to the copies that each member's Mesh yields, not to the stored geometry.
            v.Set(m_xform.m_xform[0, 0] * x + m_xform.m_xform[0, 1] * y + m_xform.m_xform[0, 2] * z + m_xform.m_xform[0, 3],
                  m_xform.m_xform[1, 0] * x + m_xform.m_xform[1, 1] * y + m_xform.m_xform[1, 2] * z + m_xform.m_xform[1, 3],
                  m_xform.m_xform[2, 0] * x + m_xform.m_xform[2, 1] * y + m_xform.m_xform[2, 2] * z + m_xform.m_xform[2, 3]);
          }
          yield return mesh;
        }
    }
  }

  public class MRhinoInstanceObject : IRhinoInstanceObject
  {
    public MRhinoInstanceObject(IRhinoInstanceDefinition definition, OnXform xform, On3dmObjectAttributes attributes)
    {
      m_definition = definition;
      m_xform = xform;
      m_attributes = attributes;
    }

    public static IRhinoInstanceObject ConstCast(IRhinoObject obj) { return obj as IRhinoInstanceObject; }
  }

  public class IRhinoInstanceDefinition
  {
    internal readonly List<IRhinoObject> m_objects;
    readonly int m_index;
    readonly string m_name;

    public IRhinoInstanceDefinition(int index, string name, IEnumerable<IRhinoObject> objects)
    {
      m_index = index; m_name = name; m_objects = objects.ToList();
    }

    public int Index() { return m_index; }
    public string Name() { return m_name; }
    public int ObjectCount() { return m_objects.Count; }
    public IRhinoObject Object(int index) { return m_objects[index]; }
  }

  public class MRhinoInstanceDefinitionTable
  {
    readonly List<IRhinoInstanceDefinition> m_items = new List<IRhinoInstanceDefinition>();
    public int InstanceDefinitionCount() { return m_items.Count; }

    internal IEnumerable<MRhinoObject> Objects() { return m_items.SelectMany(d => d.m_objects).OfType<MRhinoObject>(); }

    public IRhinoInstanceDefinition AddInstanceDefinition(string name, IEnumerable<IRhinoObject> objects)
    {
      var definition = new IRhinoInstanceDefinition(m_items.Count, name, objects);
      m_items.Add(definition);
      return definition;
    }
  }

  public class MRhinoLight
  {
    readonly OnLight m_light;
    public bool m_deleted;
    public MRhinoLight(OnLight light) { m_light = light; }
    public bool IsDeleted() { return m_deleted; }
    public IOnLight Light() { return m_light; }
  }

  public class MRhinoLightTable
  {
    readonly List<MRhinoLight> m_items = new List<MRhinoLight>();
    readonly MRhinoLight m_default = new MRhinoLight(new OnLight());
    public int LightCount() { return m_items.Count; }
    public MRhinoLight this[int index] { get { return m_items[index]; } }
    public MRhinoLight DefaultLight() { return m_default; }
    public void AddLight(OnLight light) { m_items.Add(new MRhinoLight(light)); }
  }

  public class IRhinoMaterial
  {
    public OnTextureArray m_textures = new OnTextureArray();
    public OnColor m_diffuse = new OnColor(128, 128, 128);
    public OnColor m_specular = new OnColor(255, 255, 255);
    public OnColor m_emission = new OnColor(0, 0, 0);
    public double m_transparency;
    public double m_shine;
  }

  public class MRhinoLayer
  {
    public string m_name;
    public int m_material_index = -1;
  }

  public class MRhinoDocProperties
  {
    public IOnColor m_background = new OnColor(255, 255, 255);
    public IOnColor BackgroundColor() { return m_background; }
  }

  public class MRhinoDoc
  {
    public MRhinoInstanceDefinitionTable m_instance_definition_table = new MRhinoInstanceDefinitionTable();
    public MRhinoLightTable m_light_table = new MRhinoLightTable();
    public List<IRhinoMaterial> m_material_table = new List<IRhinoMaterial>();
    public List<MRhinoLayer> m_layer_table = new List<MRhinoLayer> { new MRhinoLayer { m_name = "Default" } };
    public List<MRhinoObject> m_objects = new List<MRhinoObject>();
    readonly MRhinoDocProperties m_properties = new MRhinoDocProperties();

    public MRhinoObject AddObject(MRhinoObject obj) { m_objects.Add(obj); return obj; }
    public MRhinoDocProperties Properties() { return m_properties; }
    public void Redraw() { }

    public MRhinoObject LookupObjectByRuntimeSerialNumber(uint serial)
    {
      // The objects of instance definitions are in the document too.
      return m_objects.Concat(m_instance_definition_table.Objects()).FirstOrDefault(o => o.m_runtime_object_serial_number == serial);
    }

    public OnBoundingBox BoundingBox()
    {
      var points = m_objects.SelectMany(o => o.Mesh()).SelectMany(m => m.m_V).ToList();
      // An empty document gives a box of zero size at the origin, where the host gives an empty,
      // invalid box.
      if (points.Count == 0)
        return new OnBoundingBox(new On3dPoint(), new On3dPoint());
      return new OnBoundingBox(new On3dPoint(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z)),
                               new On3dPoint(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z)));
    }
  }

  public class IRhinoObjectIterator
  {
    [Flags]
    public enum object_state { normal_objects = 1, locked_objects = 2, hidden_objects = 4 }
  }

  /// <summary>The document's top-level objects (the stand-in keeps no locked or hidden state).</summary>
  public class MRhinoObjectIterator : IEnumerable<MRhinoObject>
  {
    readonly MRhinoDoc m_doc;
    public MRhinoObjectIterator(MRhinoDoc doc, IRhinoObjectIterator.object_state states) { m_doc = doc; }
    public IEnumerator<MRhinoObject> GetEnumerator() { return m_doc.m_objects.ToList().GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public class IRhinoAppRenderMeshSettings
  {
    readonly OnMeshParameters m_fast = new OnMeshParameters();
    public IOnMeshParameters FastMeshParameters() { return m_fast; }
  }

  public class MRhinoAppSettings
  {
    readonly IRhinoAppRenderMeshSettings m_render_mesh = new IRhinoAppRenderMeshSettings();
    public IRhinoAppRenderMeshSettings RenderMeshSettings() { return m_render_mesh; }
  }

  public class MRhinoViewport
  {
    public OnViewport m_vp = new OnViewport();
    public IOnViewport VP() { return m_vp; }
  }

  public class MRhinoView
  {
    public MRhinoViewport m_viewport = new MRhinoViewport();
    public MRhinoViewport ActiveViewport() { return m_viewport; }
  }

  public class MRhinoApp
  {
    readonly MRhinoAppSettings m_settings = new MRhinoAppSettings();
    public MRhinoDoc m_active_doc = new MRhinoDoc();
    public MRhinoView m_active_view = new MRhinoView();
    public MRhinoAppSettings AppSettings() { return m_settings; }
    public MRhinoDoc ActiveDoc() { return m_active_doc; }
    public MRhinoView ActiveView() { return m_active_view; }
  }

  public class MRhinoObjectMesh
  {
    public On3dmObjectAttributes m_mesh_attributes;
    readonly OnMesh m_mesh;
    public MRhinoObjectMesh(OnMesh mesh, On3dmObjectAttributes attributes) { m_mesh = mesh; m_mesh_attributes = attributes; }
    public OnMesh GetMesh() { return m_mesh; }
  }

  public class ArrayMRhinoObjectMesh
  {
    readonly List<MRhinoObjectMesh> m_items = new List<MRhinoObjectMesh>();
    public int Count() { return m_items.Count; }
    public MRhinoObjectMesh this[int index] { get { return m_items[index]; } }
    public void Append(MRhinoObjectMesh mesh) { m_items.Add(mesh); }
  }

  public static class RhUtil
  {
    static readonly MRhinoApp s_app = new MRhinoApp();

    public static MRhinoApp RhinoApp() { return s_app; }

    /// <summary>One mesh for each object, instance references meshed in place.</summary>
    public static IRhinoCommand.result RhinoMeshObjects(IRhinoObject[] objects, ref OnMeshParameters parameters, ref int mesh_count, ref ArrayMRhinoObjectMesh meshes)
    {
      // The parameters are ignored and each result joins the object's stored meshes as they are,
      // unlike the host, which meshes by those settings. mesh_count is the array's total, so items
      // already in meshes are counted too.
      foreach (IRhinoObject obj in objects)
      {
        var joined = new OnMesh();
        foreach (OnMesh mesh in obj.Mesh())
          joined.Append(mesh);
        meshes.Append(new MRhinoObjectMesh(joined, new On3dmObjectAttributes(obj.Attributes())));
      }
      mesh_count = meshes.Count();
      return IRhinoCommand.result.success;
    }

    /// <summary>The side of the cylinder: m_around quads around, m_vertical quads up.</summary>
    public static OnMesh RhinoMeshCylinder(OnCylinder cylinder, MRhinoMeshDensity density)
    {
      var mesh = new OnMesh();
      On3dPoint c = cylinder.m_circle.m_center;
      double r = cylinder.m_circle.m_radius;
      for (int j = 0; j <= density.m_vertical; j++)
        for (int i = 0; i < density.m_around; i++)
        {
          double a = 2 * Math.PI * i / density.m_around;
          mesh.m_V.Add(new On3dPoint(c.x + r * Math.Cos(a), c.y + r * Math.Sin(a), c.z + cylinder.m_height * j / density.m_vertical));
        }
      for (int j = 0; j < density.m_vertical; j++)
        for (int i = 0; i < density.m_around; i++)
        {
          int next = (i + 1) % density.m_around;
          var face = new OnMeshFace();
          face.vi = new[] { j * density.m_around + i, j * density.m_around + next, (j + 1) * density.m_around + next, (j + 1) * density.m_around + i };
          mesh.m_F.Add(face);
        }
      return mesh;
    }
  }
}
