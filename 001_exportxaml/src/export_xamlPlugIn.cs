using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using Rhino.Input;
using Rhino.Input.Custom;
using RMA.Rhino;
using RMA.OpenNURBS;

namespace export_xaml
{
  /// <summary>
  /// Provides functionality for exporting Rhino models to XAML format.
  /// </summary>
  public partial class export_xamlPlugIn : MRhinoFileExportPlugIn
  {
    public static export_xamlPlugIn thePlugIn { get; set; }
    private bool m_bUseRenderMeshes = true;
    private On3dPoint m_PtModelCenter = new On3dPoint(0.0, 0.0, 0.0);
    private List<string> m_UniqueNameList = new List<string>(256);
    private List<int> m_WrittenIdefList = new List<int>();
    private StrComparer cmp = new StrComparer();
    private XmlDocument xmldoc;
    private MRhinoDoc m_RhinoDoc;

    /// <summary>
    /// Orders strings with null sorting before any non-null value; GetUniqueName uses it to keep
    /// the name list sorted for binary search.
    /// </summary>
    public class StrComparer : IComparer<string>
    {
      public int Compare(string x, string y)
      {
        int rc = 0;

        if (null == x)
        {
          if (null == y)
          {
            rc = 0;
          }
          else
          {
            rc = -1;
          }
        }
        else
        {
          if (null == y)
          {
            rc = 1;
          }
          else
          {
            rc = x.CompareTo(y);
          }
        }

        return rc;
      }
    }

    public export_xamlPlugIn()
    {
      thePlugIn = this;
    }

    public override Guid PlugInID()
    {
      return new Guid("b67f976f-84fb-4056-9355-15e3cf6d2043");
    }

    public override string PlugInName()
    {
      return "export_xaml";
    }

    public override string PlugInVersion()
    {
      return "1.0.0.0";
    }

    public override int OnLoadPlugIn()
    {
      return 1;
    }

    public override void OnUnloadPlugIn()
    {
    }

    public override void LoadProfile(string lpszSection, ref MRhinoProfileContext pc)
    {
      bool bDontShowDialog = false;
      if (pc.LoadProfileBool(lpszSection, "bDontShowDialog", ref bDontShowDialog))
      {
        m_bDontShowDialog = bDontShowDialog;
      }

      bool bUseRenderMeshes = false;
      if (pc.LoadProfileBool(lpszSection, "bUseRenderMeshes", ref bUseRenderMeshes))
      {
        m_bUseRenderMeshes = bUseRenderMeshes;
      }

      bool bUseOrigin = false;
      if (pc.LoadProfileBool(lpszSection, "bUseOrigin", ref bUseOrigin))
      {
        m_bUseOrigin = bUseOrigin;
      }

      int iAddRotation = 0;
      if (pc.LoadProfileInt(lpszSection, "AddRotation", ref iAddRotation))
      {
        m_AddRotation = iAddRotation;
      }
      if (pc.LoadProfileInt(lpszSection, "RotationAxis", ref iAddRotation))
      {
        m_RotationAxis = iAddRotation;
      }
    }

    public override void SaveProfile(string lpszSection, ref MRhinoProfileContext pc)
    {
      pc.SaveProfileBool(lpszSection, "bDontShowDialog", m_bDontShowDialog);
      pc.SaveProfileBool(lpszSection, "bUseRenderMeshes", m_bUseRenderMeshes);
      pc.SaveProfileBool(lpszSection, "bUseOrigin", m_bUseOrigin);
      pc.SaveProfileInt(lpszSection, "AddRotation", m_AddRotation);
      pc.SaveProfileInt(lpszSection, "RotationAxis", m_RotationAxis);
    }

    public override void AddFileType(ref ArrayMRhinoFileType ext_list, ref IRhinoFileWriteOptions opts)
    {
      MRhinoFileType ft = new MRhinoFileType(PlugInID(), Rhino.UI.Localization.LocalizeString("XAML (*.xaml)", 1), "xaml");
      ext_list.Append(ft);
    }

    private bool m_bDontShowDialog;
    private bool m_bUseOrigin;
    private int m_AddRotation;
    private int m_RotationAxis;

    /// <summary>
    /// When bShowDialog is false, the options are edited at the command line and saved only when
    /// the prompt ends without Cancel. Otherwise the dialog is shown, unless it has been turned off
    /// and the call does not come from a command.
    /// </summary>
    public Rhino.Commands.Result UI(bool bShowDialog, bool bInCommand)
    {
      if (!bShowDialog)
      {
        bool bUseRenderMeshes = m_bUseRenderMeshes;
        bool bUseOrigin = m_bUseOrigin;
        int iAddRotation = m_AddRotation;
        int iRotationAxis = m_RotationAxis;
        GetOption go = new GetOption();
        go.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Set Export Options", 2));
        go.AcceptNothing(true);

        Rhino.Input.GetResult rc = Rhino.Input.GetResult.Option;
        rc = Rhino.Input.GetResult.Option;
        while (Rhino.Input.GetResult.Option == rc)
        {
          go.ClearCommandOptions();

          string[] strings = {
            Rhino.UI.Localization.LocalizeString("None", 3),
            Rhino.UI.Localization.LocalizeString("Scrollbars", 4),
            Rhino.UI.Localization.LocalizeString("Animation", 5)
          };

          string[] axisstrings = {
            Rhino.UI.Localization.LocalizeString("X", 6),
            Rhino.UI.Localization.LocalizeString("Y", 7),
            Rhino.UI.Localization.LocalizeString("Z", 8)
          };

          OptionToggle bRenderMeshesOption = new OptionToggle(bUseRenderMeshes, Rhino.UI.Localization.LocalizeString("No", 9), Rhino.UI.Localization.LocalizeString("Yes", 10));
          OptionToggle bUseOriginOption = new OptionToggle(bUseOrigin, Rhino.UI.Localization.LocalizeString("No", 11), Rhino.UI.Localization.LocalizeString("Yes", 12));
          int renderMeshesOption = go.AddOptionToggle(Rhino.UI.Localization.LocalizeString("UseRenderMeshes", 13), ref bRenderMeshesOption);
          int rotationOption = go.AddOptionList(Rhino.UI.Localization.LocalizeString("Rotation", 14), strings, iAddRotation);
          int rotationAxisOption = -1;
          int useOriginOption = -1;
          // The axis choice applies only to animation (2); scrollbars rotate about all three axes,
          // so only the origin toggle is offered for them.
          if (0 < iAddRotation)
          {
            if (2 == iAddRotation)
            {
              rotationAxisOption = go.AddOptionList(Rhino.UI.Localization.LocalizeString("RotationAxis", 15), axisstrings, iRotationAxis);
            }
            useOriginOption = go.AddOptionToggle(Rhino.UI.Localization.LocalizeString("UseOriginForRotationCenter", 16), ref bUseOriginOption);
          }

          rc = go.Get();
          if (rc == Rhino.Input.GetResult.Option)
          {
            int nOptIdx = go.OptionIndex();
            if (renderMeshesOption == nOptIdx)
            {
              bUseRenderMeshes = bRenderMeshesOption.CurrentValue;
            }
            else if (rotationOption == nOptIdx)
            {
              iAddRotation = go.Option().CurrentListOptionIndex;
            }
            else if (useOriginOption == nOptIdx)
            {
              bUseOrigin = bUseOriginOption.CurrentValue;
            }
            else if (rotationAxisOption == nOptIdx)
            {
              iRotationAxis = go.Option().CurrentListOptionIndex;
            }
          }
        }

        if (Rhino.Input.GetResult.Cancel == rc) return Rhino.Commands.Result.Cancel;

        m_bUseRenderMeshes = bUseRenderMeshes;
        m_bUseOrigin = bUseOrigin;
        m_AddRotation = iAddRotation;
        m_RotationAxis = iRotationAxis;
      }
      else
      {
        if (bInCommand || false == m_bDontShowDialog)
        {
          // show dialog
          ExportXamlDlg dlg = new ExportXamlDlg(ref m_bUseRenderMeshes, ref m_AddRotation, ref m_RotationAxis, ref m_bUseOrigin, ref m_bDontShowDialog);
          DialogResult result = dlg.ShowDialog();
          if (DialogResult.OK != result)
          {
            return Rhino.Commands.Result.Cancel;
          }
          if (false == m_bDontShowDialog && dlg.DontShowDialog.Checked)
          {
            Rhino.UI.Dialogs.ShowMessageBox(Rhino.UI.Localization.LocalizeString("The Export XAML options dialog has been turned off. To edit Export XAML options use the Options button on the Export dialog.", 17),
                    Rhino.UI.Localization.LocalizeString("Export XAML", 18),
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          }
          m_bDontShowDialog = dlg.DontShowDialog.Checked;
          m_bUseOrigin = dlg.UseOriginForRotationCenter.Checked;
          m_bUseRenderMeshes = dlg.UseRenderMeshes.Checked;
          // Each option is rebuilt from the dialog's controls; if no axis radio is checked, the
          // previous axis is kept.
          m_AddRotation = 0;
          if (dlg.AddRotationScrollbars.Checked)
          {
            m_AddRotation = 1;
          }
          else if (dlg.AddRotationAnimation.Checked)
          {
            m_AddRotation = 2;
          }
          if (dlg.XAxis.Checked)
          {
            m_RotationAxis = 0;
          }
          else if (dlg.YAxis.Checked)
          {
            m_RotationAxis = 1;
          }
          else if (dlg.ZAxis.Checked)
          {
            m_RotationAxis = 2;
          }
        }
      }

      return Rhino.Commands.Result.Success;
    }

    ///<summary>
    //Called when writing the exported file.
    ///</summary>
    ///<param name="lpsFileName">File name and path of file to write.</param>
    ///<param name="index">
    //Plugin File Type index as specified in this plugin's AddFileType() override.
    ///</param>
    ///<param name="doc">Document to write data from.</param>
    ///<param name="options">Options for the file writing.</param>
    ///<returns>1 on success, 0 on failure.</returns>
    public override int WriteFile(string lpsFileName, int index, ref MRhinoDoc doc, ref IRhinoFileWriteOptions options)
    {
      // Clear our tables that keep track of
      // names and instance definitions
      // that have already been written
      m_UniqueNameList.Clear();
      // WriteMyFile only refills this list when render meshes are used and the document has
      // instance definitions; WriteInstanceDef indexes it by definition index, so it must hold one
      // 0/1 flag per definition before any definition is written.
      m_WrittenIdefList.Clear();

      // The export runs under the en-US culture so every number formatted into the XAML uses '.'
      // as the decimal separator and no group separators; the previous culture is put back after
      // the write.
      CultureInfo oldci = Thread.CurrentThread.CurrentCulture;
      CultureInfo ci = new CultureInfo("en-us");
      Thread.CurrentThread.CurrentCulture = ci;
      // The restore is in a finally block, so it also runs when WriteMyFile throws.
      int rc;
      try
      {
        rc = WriteMyFile(lpsFileName, index, ref doc, ref options);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = oldci;
      }

      GC.Collect();
      return rc;
    }

    public int WriteInstanceDef(IRhinoInstanceDefinition idef)
    {
      // Has this instance definition already been written to the file?
      if (1 == m_WrittenIdefList[idef.Index()])
      {
        // Already written so just return
        return 1;
      }

      // Get the Page node
      XmlNode dockPanel = xmldoc.SelectSingleNode("Page");
      if (null == dockPanel)
      {
        return 0;
      }

      XmlElement el = null;
      XmlNode viewPort = dockPanel.SelectSingleNode("Page.Resources");
      if (null == viewPort)
      {
        // Add the Page.Resources node as a child of the
        // Page node
        el = xmldoc.CreateElement("Page.Resources");
        if (null == el)
        {
          return 0;
        }
        viewPort = dockPanel.AppendChild(el);
        if (null == viewPort)
        {
          return 0;
        }
      }

      // First write any instance definitions that need to
      // be written because they are referenced by this instance definition
      int i, objectCount = idef.ObjectCount();
      for (i = 0; i < objectCount; i++)
      {
        IRhinoObject rhObj = idef.Object(i);
        if (IOn.object_type.instance_reference == rhObj.ObjectType())
        {
          IRhinoInstanceObject insObj = MRhinoInstanceObject.ConstCast(rhObj);
          if (null != insObj)
          {
            // A failure in any nested definition aborts this one as well, and the flag for this
            // definition stays 0.
            if (0 == WriteInstanceDef(insObj.InstanceDefinition()))
            {
              return 0;
            }
          }
        }
      }

      el = xmldoc.CreateElement("Model3DGroup");
      if (null == el)
      {
        return 0;
      }

      // Add the new Model3DGroup
      XmlNode newModel3DGroup = viewPort.AppendChild(el);
      if (null == newModel3DGroup)
      {
        return 0;
      }

      // Every XAML element must be unique inside its parent element.
      // The instance definition name must be used for the key
      XmlAttribute att = xmldoc.CreateAttribute("x:Key", "http://schemas.microsoft.com/winfx/2006/xaml");
      if (null == att)
      {
        return 0;
      }
      att.Value = idef.Name();
      newModel3DGroup.Attributes.Append(att);

      // Now write the geometry
      for (i = 0; i < objectCount; i++)
      {
        IRhinoObject rhObj = idef.Object(i);
        if (IOn.object_type.instance_reference == rhObj.ObjectType())
        {
          IRhinoInstanceObject insObj = MRhinoInstanceObject.ConstCast(rhObj);
          if (null != insObj)
          {
            // Add a new Model3DGroup element
            el = xmldoc.CreateElement("Model3DGroup");
            if (null == el)
            {
              return 0;
            }

            // Set new parent Model3DGroup to the one just added
            XmlNode modelGroup = newModel3DGroup.AppendChild(el);
            if (null == modelGroup)
            {
              return 0;
            }

            // Add a StaticResource element that references the instance
            // definition we want to draw
            el = xmldoc.CreateElement("StaticResource");
            if (null == el)
            {
              return 0;
            }

            // Append StaticResource to Model3DGroup
            XmlNode staticResource = modelGroup.AppendChild(el);
            if (null == staticResource)
            {
              return 0;
            }

            // Appending a StaticResource is tricky as we need to add a new attribute
            att = xmldoc.CreateAttribute("ResourceKey");
            if (null == att)
            {
              return 0;
            }
            // Nested instances refer to their definition by name, matching the x:Key written for
            // it above.
            att.Value = insObj.InstanceDefinition().Name();
            staticResource.Attributes.Append(att);

            // Add a Model3DGroup.Transform element as we will need
            // apply a transform to the instance definition geometry
            el = xmldoc.CreateElement("Model3DGroup.Transform");
            if (null == el)
            {
              return 0;
            }

            // Append the Model3DGroup.Transform element to Model3DGroup
            XmlNode modelGroupTransform = modelGroup.AppendChild(el);
            if (null == modelGroupTransform)
            {
              return 0;
            }

            // Add a new MatrixTransform3D element to Model3DGroup.Transform we
            // will need it to transform the instance definition geometry
            el = xmldoc.CreateElement("MatrixTransform3D");
            if (null == el)
            {
              return 0;
            }
            XmlNode newMatrixTransform3D = modelGroupTransform.AppendChild(el);
            if (null == newMatrixTransform3D)
            {
              return 0;
            }

            // Get the instance definition geometry transformation matrix
            IOnXform xform = insObj.InstanceXform();

            // Write the transform out the new MatrixTransform3D node
            if (!WriteTransform(ref newMatrixTransform3D, ref xform))
            {
              return 0;
            }
          }
        }
        else
        {
          // Make sure this object has a render mesh
          IOnMesh[] pMeshArray = null;
          // A zero mesh count means no render mesh exists yet; meshes are created with the fast
          // render settings and fetched again. If creation fails the object is skipped rather than
          // failing the export.
          if (0 == rhObj.GetMeshes(IOn.mesh_type.render_mesh, out pMeshArray))
          {
            // Get rhino object
            MRhinoObject pRhinoObject = m_RhinoDoc.LookupObjectByRuntimeSerialNumber(rhObj.m_runtime_object_serial_number);

            // Create meshes
            if (0 == pRhinoObject.CreateMeshes(IOn.mesh_type.render_mesh, RhUtil.RhinoApp().AppSettings().RenderMeshSettings().FastMeshParameters()))
            {
              continue;
            }

            // Get meshes again
            rhObj.GetMeshes(IOn.mesh_type.render_mesh, out pMeshArray);
          }

          // Join the pieces of the mesh into one mesh
          int i2, nCount = pMeshArray.GetLength(0);

          // Do we even have a mesh?
          if (0 == nCount)
          {
            continue;
          }

          el = xmldoc.CreateElement("GeometryModel3D");
          if (null == el)
          {
            return 0;
          }
          XmlNode newGeometryModel3D = newModel3DGroup.AppendChild(el);

          OnMesh pMesh = new OnMesh(pMeshArray[0]);
          for (i2 = 1; i2 < nCount; i2++)
          {
            pMesh.Append(pMeshArray[i2]);
          }

          On3dmObjectAttributes attrs = new On3dmObjectAttributes(rhObj.Attributes());

          // Write the mesh out
          if (!WriteMesh(ref newGeometryModel3D, ref pMesh, ref attrs, true))
          {
            return 0;
          }
        }
      }

      // Marked only after everything succeeded, so a failed definition is attempted again the next
      // time it is referenced.
      m_WrittenIdefList[idef.Index()] = 1;

      return 1;
    }

    public int WriteMyFile(string lpsFileName, int index, ref MRhinoDoc doc, ref IRhinoFileWriteOptions options)
    {
      // Create XML Document for XAML
      xmldoc = new XmlDocument();
      if (null == xmldoc)
      {
        return 0;
      }

      m_RhinoDoc = doc;

      // Show option dialog unless running in batch mode
      if (Rhino.Commands.Result.Success != UI(!options.Mode(IRhinoFileWriteOptions.ModeFlag.BatchMode), false))
      {
        return 0;
      }

      // The rotation center is the center of the whole document's bounding box, even when only
      // selected objects are exported; UseOrigin replaces it with the world origin.
      OnBoundingBox ModelBoundingBox = m_RhinoDoc.BoundingBox();
      m_PtModelCenter = ModelBoundingBox.Center();
      if (m_bUseOrigin)
      {
        m_PtModelCenter.Set(0.0, 0.0, 0.0);
      }

      // Create the 3 dimensional XAML page object
      XmlElement page = xmldoc.CreateElement("Page");
      if (null == page)
      {
        return 0;
      }

      // Add the Page node as a child of the root node
      XmlNode rootNode = xmldoc.AppendChild(page);
      if (null == rootNode)
      {
        return 0;
      }

      // Add a background attribute
      XmlAttribute backgroundColorAtt = xmldoc.CreateAttribute("Background");
      if (null == backgroundColorAtt)
      {
        return 0;
      }

      // Rhino color alpha counts transparency, so it is inverted for the XAML scRGB alpha: an
      // alpha fraction of 0.0 is written as sc#1 (opaque).
      backgroundColorAtt.InnerText = string.Format("sc#{0} {1} {2} {3}",
                                    1.0 - RhUtil.RhinoApp().ActiveDoc().Properties().BackgroundColor().FractionAlpha(),
                                    RhUtil.RhinoApp().ActiveDoc().Properties().BackgroundColor().FractionRed(),
                                    RhUtil.RhinoApp().ActiveDoc().Properties().BackgroundColor().FractionGreen(),
                                    RhUtil.RhinoApp().ActiveDoc().Properties().BackgroundColor().FractionBlue());

      rootNode.Attributes.Append(backgroundColorAtt);

      XmlAttribute att = xmldoc.CreateAttribute("xmlns");
      if (null == att)
      {
        return 0;
      }
      att.InnerXml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
      rootNode.Attributes.Append(att);

      // Declares the x prefix so the x:Key and x:Name attributes created with the XAML namespace
      // serialize as x:Key/x:Name.
      att = xmldoc.CreateAttribute("xmlns", "x", "http://www.w3.org/2000/xmlns/");
      if (null == att)
      {
        return 0;
      }
      att.InnerXml = "http://schemas.microsoft.com/winfx/2006/xaml";
      rootNode.Attributes.Append(att);

      // Check if we are going to write render meshes
      XmlNode viewPortDockPanelResourceCollection = null;
      if (m_bUseRenderMeshes)
      {
        // Prepare for writing instance definition geometry
        MRhinoInstanceDefinitionTable idfTable = doc.m_instance_definition_table;
        int i, nCount = idfTable.InstanceDefinitionCount();
        if (0 < nCount)
        {
          // One 0 per definition; WriteInstanceDef sets the entry at the definition index to 1
          // once that definition is written.
          m_WrittenIdefList.Capacity = nCount;
          for (i = 0; i < nCount; i++)
          {
            m_WrittenIdefList.Add(0);
          }

          // Resources for the instance definitions
          XmlElement el = xmldoc.CreateElement("Page.Resources");
          if (null == el)
          {
            return 0;
          }

          viewPortDockPanelResourceCollection = rootNode.AppendChild(el);
          if (null == viewPortDockPanelResourceCollection)
          {
            return 0;
          }
        }
      }

      // Now we add the additional rotation scrollbars and animations if neccessary
      if (1 == m_AddRotation)
      {
        // Write out all of the XAML for the ScrollBars
        // DockPanel
        XmlElement el = xmldoc.CreateElement("DockPanel");
        if (null == el)
        {
          return 0;
        }

        rootNode = rootNode.AppendChild(el);
        if (null == rootNode)
        {
          return 0;
        }

        if (!WriteScrollbar(ref rootNode, 0)
            || !WriteScrollbar(ref rootNode, 1)
            || !WriteScrollbar(ref rootNode, 2))
        {
          return 0;
        }
      }
      else if (2 == m_AddRotation)
      {
        // No scroll bars, so animation creates its own data (as opposed to the scrollbar situation, where
        // the data is coming from the scroll bars)
        XmlElement el = xmldoc.CreateElement("Page.Triggers");
        if (null == el)
        {
          return 0;
        }

        XmlNode n = rootNode.AppendChild(el);
        if (null == n)
        {
          return 0;
        }

        if (!WriteAnimation(ref n))
        {
          return 0;
        }
      }

      // Collect normal, locked and hidden objects
      List<IRhinoObject> rhino_objects = new List<IRhinoObject>(256);

      MRhinoObjectIterator it = new MRhinoObjectIterator(doc,
        IRhinoObjectIterator.object_state.normal_objects
        | IRhinoObjectIterator.object_state.locked_objects
        | IRhinoObjectIterator.object_state.hidden_objects);

      foreach (MRhinoObject rh_obj in it)
      {
        // In SelectedMode only selected objects are kept; otherwise every normal, locked and
        // hidden object is exported.
        if (!options.Mode(IRhinoFileWriteOptions.ModeFlag.SelectedMode) || rh_obj.IsSelected() != 0)
        {
          rhino_objects.Add(rh_obj);
        }
      }

      // Declare the XAML viewport 3D node
      XmlElement ViewPort3D = xmldoc.CreateElement("Viewport3D");
      if (null == ViewPort3D)
      {
        return 0;
      }

      // Add the Viewport3D node as a child of the Page node
      XmlNode viewPort = rootNode.AppendChild(ViewPort3D);
      if (null == viewPort)
      {
        return 0;
      }

      // Write out active view camera information
      IOnViewport vi = RhUtil.RhinoApp().ActiveView().ActiveViewport().VP();
      if (!WriteCamera(ref viewPort, ref vi))
      {
        return 0;
      }

      // Declare the XAML viewport 3D child node
      XmlElement ViewPort3D_Children = xmldoc.CreateElement("Viewport3D.Children");
      if (null == ViewPort3D_Children)
      {
        return 0;
      }

      // Add the Viewport3D.Children node as a child of the Viewport3D node
      XmlNode vpChildren = viewPort.AppendChild(ViewPort3D_Children);
      if (null == vpChildren)
      {
        return 0;
      }

      // Declare the XAML viewport 3D visual model we will use for rotations
      XmlElement ViewPort3D_RotationModel = xmldoc.CreateElement("ModelVisual3D");
      if (null == ViewPort3D_RotationModel)
      {
        return 0;
      }

      // Add the ModelVisual3D node as a child of the Viewport3D.Children node
      XmlNode vpRotationModel = vpChildren.AppendChild(ViewPort3D_RotationModel);
      if (null == vpRotationModel)
      {
        return 0;
      }

      // Write rotation as the first thing if indicated
      if (0 != m_AddRotation)
      {
        if (!WriteScrollbarTransforms(ref vpRotationModel))
        {
          return 0;
        }
      }

      // Declare the XAML viewport 3D visual model
      XmlElement ViewPort3D_Model = xmldoc.CreateElement("ModelVisual3D");
      if (null == ViewPort3D_Model)
      {
        return 0;
      }

      // Add the ModelVisual3D node as a child of the rotation ModelVisual3D node
      XmlNode vpModel = vpRotationModel.AppendChild(ViewPort3D_Model);
      if (null == vpModel)
      {
        return 0;
      }

      // Declare the XAML viewport 3D visual model content node
      XmlElement vpChildrenModelVisual3DContent = xmldoc.CreateElement("ModelVisual3D.Content");
      if (null == vpChildrenModelVisual3DContent)
      {
        return 0;
      }

      // Add the ModelVisual3D.Content node as a child of the ModelVisual3D node
      XmlNode modelVisual3D_Content = vpModel.AppendChild(vpChildrenModelVisual3DContent);
      if (null == modelVisual3D_Content)
      {
        return 0;
      }

      // Declare the Model3DGroup node. We need this because any model used in this
      // section of the XAML file will have a single root node. If we
      // do not add a Model3DGroup node to collect the rhino objects, only the
      // first object read will be added to the project
      XmlElement modelVisual3D_Content_Model3DGroup = xmldoc.CreateElement("Model3DGroup");
      if (null == modelVisual3D_Content_Model3DGroup)
      {
        return 0;
      }

      // Add the Model3DGroup node as a child of the ModelVisual3D.Content node
      XmlNode modelGroup = modelVisual3D_Content.AppendChild(modelVisual3D_Content_Model3DGroup);
      if (null == modelGroup)
      {
        return 0;
      }

      // Write the document's lights
      int iLightIndex = 0;
      int i2, nLightCount = RhUtil.RhinoApp().ActiveDoc().m_light_table.LightCount();
      for (i2 = 0; i2 < nLightCount; i2++)
      {
        if (!RhUtil.RhinoApp().ActiveDoc().m_light_table[i2].IsDeleted())
        {
          IOnLight light = RhUtil.RhinoApp().ActiveDoc().m_light_table[i2].Light();
          // Only point, spot and directional lights have a XAML light; other lights are left out.
          if (!light.IsPointLight() && !light.IsSpotLight() && !light.IsDirectionalLight())
            continue;
          if (!WriteLight(ref modelGroup, ref light))
          {
            return 0;
          }
          iLightIndex++;
        }
      }

      // Create default light if we could not write any document lights
      if (0 == nLightCount || 0 == iLightIndex)
      {
        // Create model defining light
        OnLight defaultLight = new OnLight(RhUtil.RhinoApp().ActiveDoc().m_light_table.DefaultLight().Light());
        IOnLight defaultLightRef = defaultLight;
        defaultLight.m_direction = vi.CameraDirection();

        if (!WriteLight(ref modelGroup, ref defaultLightRef))
        {
          return 0;
        }
      }

      // Instance visuals go under vpRotationModel, plain geometry under modelGroup; both are
      // rotated by the same outer transform.
      if (!WriteObjects(ref vpRotationModel, ref modelGroup, ref rhino_objects, ref m_bUseRenderMeshes))
      {
        return 0;
      }

      // Save the file
      xmldoc.Save(lpsFileName);

      doc.Redraw();

      return 1;
    }

    //
    //  Write out xaml for the scrollbar which sets rotation angle
    //
    public bool WriteScrollbar(ref XmlNode DockPanel, int direction)
    {
      String nameString = "";
      String tipString = "";

      // Check the incoming direction
      switch (direction)
      {
        case 0:
          nameString = "xMod";
          tipString = "X Direction";
          break;

        case 1:
          nameString = "yMod";
          tipString = "Y Direction";
          break;

        case 2:
          nameString = "zMod";
          tipString = "Z Direction";
          break;

        default:
          return false;
      }

      XmlElement ScrollBar = xmldoc.CreateElement("ScrollBar");
      if (null == ScrollBar)
      {
        return false;
      }

      // Add the Scrollbar node as a child of the dock panel nodes
      XmlNode ScrollBarNode = DockPanel.AppendChild(ScrollBar);
      if (null == ScrollBarNode)
      {
        return false;
      }

      // Add a name attribute
      XmlAttribute att = xmldoc.CreateAttribute("Name");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = nameString;
      ScrollBarNode.Attributes.Append(att);

      // Add a tooltip attribute
      att = xmldoc.CreateAttribute("ToolTip");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = tipString;
      ScrollBarNode.Attributes.Append(att);

      // Add a dock attribute
      att = xmldoc.CreateAttribute("DockPanel.Dock");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "Top";
      ScrollBarNode.Attributes.Append(att);

      // Add an orientation attribute
      att = xmldoc.CreateAttribute("Orientation");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "Horizontal";
      ScrollBarNode.Attributes.Append(att);

      // Add a minimum attribute
      att = xmldoc.CreateAttribute("Minimum");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "-180";
      ScrollBarNode.Attributes.Append(att);

      // Add a maximum attribute
      att = xmldoc.CreateAttribute("Maximum");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "180";
      ScrollBarNode.Attributes.Append(att);

      // Add a largechange attribute
      att = xmldoc.CreateAttribute("LargeChange");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "10";
      ScrollBarNode.Attributes.Append(att);

      // Add a value attribute
      att = xmldoc.CreateAttribute("Value");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "1";
      ScrollBarNode.Attributes.Append(att);

      return true;
    }

    //
    //  Write out xaml for the animation
    //
    public bool WriteAnimation(ref XmlNode Page_Triggers)
    {
      XmlElement EventTrigger = xmldoc.CreateElement("EventTrigger");
      if (null == EventTrigger)
      {
        return false;
      }

      // Add the EventTrigger node as a child of the Page.Triggers node
      XmlNode EventTriggerNode = Page_Triggers.AppendChild(EventTrigger);
      if (null == EventTriggerNode)
      {
        return false;
      }

      // Add a routed event attribute
      XmlAttribute att = xmldoc.CreateAttribute("RoutedEvent");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "Page.Loaded";
      EventTriggerNode.Attributes.Append(att);

      // Begin Story Board
      XmlElement BeginStoryBoard = xmldoc.CreateElement("BeginStoryboard");
      if (null == BeginStoryBoard)
      {
        return false;
      }

      // Add the BeginStoryboard node as a child of the EventTrigger node
      XmlNode BeginStoryBoardNode = EventTriggerNode.AppendChild(BeginStoryBoard);
      if (null == BeginStoryBoardNode)
      {
        return false;
      }

      // Story Board
      XmlElement Storyboard = xmldoc.CreateElement("Storyboard");
      if (null == Storyboard)
      {
        return false;
      }

      // Add the Storyboard node as a child of the BeginStoryboard node
      XmlNode StoryboardNode = BeginStoryBoardNode.AppendChild(Storyboard);
      if (null == StoryboardNode)
      {
        return false;
      }

      // Add a target name attribute
      att = xmldoc.CreateAttribute("TargetName");
      if (null == att)
      {
        return false;
      }
      if (0 == m_RotationAxis)
      {
        att.InnerXml = "rotateX";
      }
      else if (1 == m_RotationAxis)
      {
        att.InnerXml = "rotateY";
      }
      else if (2 == m_RotationAxis)
      {
        att.InnerXml = "rotateZ";
      }
      else
      {
        return false;
      }
      StoryboardNode.Attributes.Append(att);

      // Add a target property attribute
      att = xmldoc.CreateAttribute("TargetProperty");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "Angle";
      StoryboardNode.Attributes.Append(att);

      // Double animation
      XmlElement DoubleAnimation = xmldoc.CreateElement("DoubleAnimation");
      if (null == DoubleAnimation)
      {
        return false;
      }

      // Add the DoubleAnimation node as a child of the Storyboard node
      XmlNode DoubleAnimationNode = StoryboardNode.AppendChild(DoubleAnimation);
      if (null == DoubleAnimationNode)
      {
        return false;
      }

      // Add a To attribute
      att = xmldoc.CreateAttribute("To");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "360";
      DoubleAnimationNode.Attributes.Append(att);

      // Add a duration attribute
      att = xmldoc.CreateAttribute("Duration");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "0:0:30";
      DoubleAnimationNode.Attributes.Append(att);

      // Add a RepeatBehavior attribute
      att = xmldoc.CreateAttribute("RepeatBehavior");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "Forever";
      DoubleAnimationNode.Attributes.Append(att);

      return true;
    }

    //
    //  Write out the transforms for the scrollbars
    //
    public bool WriteScrollbarTransforms(ref XmlNode Transform_ModelVisual3D)
    {
      // Declare the XAML visual model transform node
      XmlElement Model_Visual3D = xmldoc.CreateElement("ModelVisual3D.Transform");
      if (null == Model_Visual3D)
      {
        return false;
      }

      // Add the ModelVisual3D.Transform node as a child of the ModelVisual3D node
      XmlNode ModelVisual3D = Transform_ModelVisual3D.AppendChild(Model_Visual3D);
      if (null == ModelVisual3D)
      {
        return false;
      }

      // We need at least one transformation for the camera to effect the view
      XmlElement Transform3DGroup = xmldoc.CreateElement("Transform3DGroup");
      if (null == Transform3DGroup)
      {
        return false;
      }

      // Add the Transform3DGroup node as a child of the ModelVisual3D.Transform node
      XmlNode Transform3DGroupNode = ModelVisual3D.AppendChild(Transform3DGroup);
      if (null == Transform3DGroupNode)
      {
        return false;
      }

      // Rotation transform node
      XmlElement RotateTransform3D = xmldoc.CreateElement("RotateTransform3D");
      if (null == RotateTransform3D)
      {
        return false;
      }

      // Add the RotateTransform3D node as a child of the Transform3DGroup node
      XmlNode RotateTransform3DNode = Transform3DGroupNode.AppendChild(RotateTransform3D);
      if (null == RotateTransform3DNode)
      {
        return false;
      }

      // Add a center attribute
      XmlAttribute att = xmldoc.CreateAttribute("CenterX");
      if (null == att)
      {
        return false;
      }
      // The center uses the current culture; WriteFile sets en-US so the '.' decimal separator is
      // parsed by XAML.
      att.InnerXml = m_PtModelCenter.x.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      // Add a center attribute
      att = xmldoc.CreateAttribute("CenterY");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = m_PtModelCenter.y.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      // Add a center attribute
      att = xmldoc.CreateAttribute("CenterZ");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = m_PtModelCenter.z.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      XmlElement RotateTransform3DRotation = xmldoc.CreateElement("RotateTransform3D.Rotation");
      if (null == RotateTransform3DRotation)
      {
        return false;
      }

      // Add the RotateTransform3D.Rotation node as a child of the RotateTransform3D node
      XmlNode RotateTransform3DRotationNode = RotateTransform3DNode.AppendChild(RotateTransform3DRotation);
      if (null == RotateTransform3DRotationNode)
      {
        return false;
      }

      // Axis angle node
      XmlElement AxisAngleRotation3D = xmldoc.CreateElement("AxisAngleRotation3D");
      if (null == AxisAngleRotation3D)
      {
        return false;
      }

      // Add the AxisAngleRotation3D node as a child of the RotateTransform3D.Rotation node
      XmlNode AxisAngleRotation3DNode = RotateTransform3DRotationNode.AppendChild(AxisAngleRotation3D);
      if (null == AxisAngleRotation3DNode)
      {
        return false;
      }

      // Add a name attribute
      att = xmldoc.CreateAttribute("x:Name", "http://schemas.microsoft.com/winfx/2006/xaml");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "rotateX";
      AxisAngleRotation3DNode.Attributes.Append(att);

      // Add an axis attribute
      att = xmldoc.CreateAttribute("Axis");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "1 0 0";
      AxisAngleRotation3DNode.Attributes.Append(att);

      // Now we decide if we are going to hard code the angle or
      // bind it to something. If there are any bindings draw
      // the data in rotation form in the xaml temp file. Like this:
      //        <RotateTransform3D.Rotation>
      // <AxisAngleRotation3D x:Name="rotateX"
      // Axis="1 0 0" Angle="{Binding ElementName=xMod, Path=Value}"/>
      // </RotateTransform3D.Rotation>
      // 
      if (1 == m_AddRotation)
      {
        // Add an angle attribute
        att = xmldoc.CreateAttribute("Angle");
        if (null == att)
        {
          return false;
        }
        att.InnerXml = "{Binding ElementName=xMod, Path=Value}";
        AxisAngleRotation3DNode.Attributes.Append(att);
      }

      // Rotation transform node
      RotateTransform3D = xmldoc.CreateElement("RotateTransform3D");
      if (null == RotateTransform3D)
      {
        return false;
      }

      // Add the RotateTransform3D node as a child of the Transform3DGroup node
      RotateTransform3DNode = Transform3DGroupNode.AppendChild(RotateTransform3D);
      if (null == RotateTransform3DNode)
      {
        return false;
      }

      // Add a center attribute
      att = xmldoc.CreateAttribute("CenterX");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = m_PtModelCenter.x.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      // Add a center attribute
      att = xmldoc.CreateAttribute("CenterY");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = m_PtModelCenter.y.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      // Add a center attribute
      att = xmldoc.CreateAttribute("CenterZ");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = m_PtModelCenter.z.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      RotateTransform3DRotation = xmldoc.CreateElement("RotateTransform3D.Rotation");
      if (null == RotateTransform3DRotation)
      {
        return false;
      }

      // Add the RotateTransform3D.Rotation node as a child of the RotateTransform3D node
      RotateTransform3DRotationNode = RotateTransform3DNode.AppendChild(RotateTransform3DRotation);
      if (null == RotateTransform3DRotationNode)
      {
        return false;
      }

      // Axis angle node
      AxisAngleRotation3D = xmldoc.CreateElement("AxisAngleRotation3D");
      if (null == AxisAngleRotation3D)
      {
        return false;
      }

      // Add the AxisAngleRotation3D node as a child of the RotateTransform3D.Rotation node
      AxisAngleRotation3DNode = RotateTransform3DRotationNode.AppendChild(AxisAngleRotation3D);
      if (null == AxisAngleRotation3DNode)
      {
        return false;
      }

      // Add a name attribute
      att = xmldoc.CreateAttribute("x:Name", "http://schemas.microsoft.com/winfx/2006/xaml");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "rotateY";
      AxisAngleRotation3DNode.Attributes.Append(att);

      // Add an axis attribute
      att = xmldoc.CreateAttribute("Axis");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "0 1 0";
      AxisAngleRotation3DNode.Attributes.Append(att);

      // Now we decide if we are going to hard code the angle or
      // bind it to something. If there are any bindings draw
      // the data in rotation form in the xaml temp file. Like this:
      //        <RotateTransform3D.Rotation>
      // <AxisAngleRotation3D x:Name="rotateX"
      // Axis="1 0 0" Angle="{Binding ElementName=xMod, Path=Value}"/>
      // </RotateTransform3D.Rotation>
      // 
      if (1 == m_AddRotation)
      {
        // Add an angle attribute
        att = xmldoc.CreateAttribute("Angle");
        if (null == att)
        {
          return false;
        }
        att.InnerXml = "{Binding ElementName=yMod, Path=Value}";
        AxisAngleRotation3DNode.Attributes.Append(att);
      }

      // Rotation transform node
      RotateTransform3D = xmldoc.CreateElement("RotateTransform3D");
      if (null == RotateTransform3D)
      {
        return false;
      }

      // Add the RotateTransform3D node as a child of the Transform3DGroup node
      RotateTransform3DNode = Transform3DGroupNode.AppendChild(RotateTransform3D);
      if (null == RotateTransform3DNode)
      {
        return false;
      }

      // Add a center attribute
      att = xmldoc.CreateAttribute("CenterX");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = m_PtModelCenter.x.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      // Add a center attribute
      att = xmldoc.CreateAttribute("CenterY");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = m_PtModelCenter.y.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      // Add a center attribute
      att = xmldoc.CreateAttribute("CenterZ");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = m_PtModelCenter.z.ToString();
      RotateTransform3DNode.Attributes.Append(att);

      RotateTransform3DRotation = xmldoc.CreateElement("RotateTransform3D.Rotation");
      if (null == RotateTransform3DRotation)
      {
        return false;
      }

      // Add the RotateTransform3D.Rotation node as a child of the RotateTransform3D node
      RotateTransform3DRotationNode = RotateTransform3DNode.AppendChild(RotateTransform3DRotation);
      if (null == RotateTransform3DRotationNode)
      {
        return false;
      }

      // Axis angle node
      AxisAngleRotation3D = xmldoc.CreateElement("AxisAngleRotation3D");
      if (null == AxisAngleRotation3D)
      {
        return false;
      }

      // Add the AxisAngleRotation3D node as a child of the RotateTransform3D.Rotation node
      AxisAngleRotation3DNode = RotateTransform3DRotationNode.AppendChild(AxisAngleRotation3D);
      if (null == AxisAngleRotation3DNode)
      {
        return false;
      }

      // Add a name attribute
      att = xmldoc.CreateAttribute("x:Name", "http://schemas.microsoft.com/winfx/2006/xaml");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "rotateZ";
      AxisAngleRotation3DNode.Attributes.Append(att);

      // Add an axis attribute
      att = xmldoc.CreateAttribute("Axis");
      if (null == att)
      {
        return false;
      }
      att.InnerXml = "0 0 1";
      AxisAngleRotation3DNode.Attributes.Append(att);

      // Now we decide if we are going to hard code the angle or
      // bind it to something. If there are any bindings draw
      // the data in rotation form in the xaml temp file. Like this:
      //        <RotateTransform3D.Rotation>
      // <AxisAngleRotation3D x:Name="rotateX"
      // Axis="1 0 0" Angle="{Binding ElementName=xMod, Path=Value}"/>
      // </RotateTransform3D.Rotation>
      // 
      if (1 == m_AddRotation)
      {
        // Add an angle attribute
        att = xmldoc.CreateAttribute("Angle");
        if (null == att)
        {
          return false;
        }
        att.InnerXml = "{Binding ElementName=zMod, Path=Value}";
        AxisAngleRotation3DNode.Attributes.Append(att);
      }

      return true;
    }

    public bool WriteTransform(ref XmlNode MatrixTransform3D, ref IOnXform xform)
    {
      XmlElement el = null;
      XmlAttribute att = null;

      // Write the xform out the new MatrixTransform3D node

      // Declare new MatrixTransform3D.Matrix element
      el = xmldoc.CreateElement("MatrixTransform3D.Matrix");
      if (null == el)
      {
        return false;
      }

      // Append the MatrixTransform3D.Matrix element to the new MatrixTransform3D node
      XmlNode matrixNode2 = MatrixTransform3D.AppendChild(el);
      if (null == matrixNode2)
      {
        return false;
      }

      // Add a new Matrix3D element to MatrixTransform3D.Matrix
      el = xmldoc.CreateElement("Matrix3D");
      if (null == el)
      {
        return false;
      }
      XmlNode newMatrix2 = matrixNode2.AppendChild(el);
      if (null == newMatrix2)
      {
        return false;
      }

      int i, j;
      string key = "";

      // Write out all sixteen xform matrix values
      for (i = 0; i < 4; i++)
      {
        for (j = 0; j < 4; j++)
        {
          // Fix the M31, M32 and M33 bug that represents offset
          if (3 == j)
          {
            if (0 == i)
            {
              key = "OffsetX";
            }
            else if (1 == i)
            {
              key = "OffsetY";
            }
            else if (2 == i)
            {
              key = "OffsetZ";
            }
            else
            {
              // For i = 3 and j = 3 the format yields M44, the homogeneous term.
              key = string.Format("M{1}{0}", i + 1, j + 1);
            }
          }
          else
          {
            key = string.Format("M{1}{0}", i + 1, j + 1);
          }

          att = xmldoc.CreateAttribute(key);
          if (null == att)
          {
            return false;
          }
          att.InnerXml = xform.get_m_xform(i, j).ToString();
          newMatrix2.Attributes.Append(att);
        }
      }

      return true;
    }

    public bool WriteObjects(ref XmlNode ViewPort3D_Children, ref XmlNode Model3DGroup, ref List<IRhinoObject> rhino_objects, ref bool bUseRenderMeshes)
    {
      int i, nCount;
      XmlElement el = null;

      // Do we want to use the render mesh? If so, we are going to write out
      // the instance definitions
      if (bUseRenderMeshes)
      {
        IRhinoObject[] rhobjs = rhino_objects.ToArray();
        nCount = rhobjs.Length;
        for (i = 0; i < nCount; i++)
        {
          IRhinoObject rhObj = rhobjs[i];

          // Do we have an instance definition?
          if (IOn.object_type.instance_reference == rhObj.ObjectType())
          {
            IRhinoInstanceObject insObj = MRhinoInstanceObject.ConstCast(rhObj);
            if (null != insObj)
            {
              // Write instance definition
              if (0 != WriteInstanceDef(insObj.InstanceDefinition()))
              {
                el = xmldoc.CreateElement("ModelVisual3D");
                if (null == el)
                {
                  return false;
                }

                XmlNode viewPortNode = ViewPort3D_Children.AppendChild(el);
                if (null == viewPortNode)
                {
                  return false;
                }

                XmlAttribute att = xmldoc.CreateAttribute("Content");
                if (null == att)
                {
                  return false;
                }

                // Write the geometry definition
                att.Value = string.Format("{{StaticResource {0}}}", insObj.InstanceDefinition().Name());
                viewPortNode.Attributes.Append(att);

                // Write the ModelVisual3D's transform. These instance transform's use the
                // ModelVisual3D parent of the instance definitions. This is why we
                // don't write their transform in the WriteInstanceDef routine. Otherwise,
                // multiple instances of the instance definitions would be repeatedly
                // transformed cumlativley
                el = xmldoc.CreateElement("ModelVisual3D.Transform");
                if (null == el)
                {
                  return false;
                }
                XmlNode viewPortTransformNode = viewPortNode.AppendChild(el);
                if (null == viewPortTransformNode)
                {
                  return false;
                }

                el = xmldoc.CreateElement("MatrixTransform3D");
                if (null == el)
                {
                  return false;
                }

                XmlNode newMatrixTransform3D = viewPortTransformNode.AppendChild(el);
                if (null == newMatrixTransform3D)
                {
                  return false;
                }

                // Get the instance definition geometry transformation matrix
                IOnXform xform = insObj.InstanceXform();

                // Write the transform out the new MatrixTransform3D node
                if (!WriteTransform(ref newMatrixTransform3D, ref xform))
                {
                  return false;
                }
              }
            }
          }
          else
          {
            // Make sure this object has a render mesh
            IOnMesh[] pMeshArray = null;
            if (0 == rhObj.GetMeshes(IOn.mesh_type.render_mesh, out pMeshArray))
            {
              // Get rhino object
              MRhinoObject pRhinoObject = m_RhinoDoc.LookupObjectByRuntimeSerialNumber(rhObj.m_runtime_object_serial_number);

              // Create meshes
              if (0 == pRhinoObject.CreateMeshes(IOn.mesh_type.render_mesh, RhUtil.RhinoApp().AppSettings().RenderMeshSettings().FastMeshParameters()))
              {
                continue;
              }

              // Get meshes again
              rhObj.GetMeshes(IOn.mesh_type.render_mesh, out pMeshArray);
            }

            // Join the pieces of the mesh into one mesh
            int i2, nCount2 = pMeshArray.GetLength(0);

            // Do we even have a mesh?
            if (0 == nCount2)
            {
              continue;
            }

            OnMesh pMesh = new OnMesh(pMeshArray[0]);
            for (i2 = 1; i2 < nCount2; i2++)
            {
              pMesh.Append(pMeshArray[i2]);
            }

            el = xmldoc.CreateElement("GeometryModel3D");
            if (null == el)
            {
              return false;
            }

            XmlNode newGeometry = Model3DGroup.AppendChild(el);

            On3dmObjectAttributes attrs = new On3dmObjectAttributes(rhObj.Attributes());

            // Write the mesh out
            if (!WriteMesh(ref newGeometry, ref pMesh, ref attrs, false))
            {
              return false;
            }
          }
        }
      }
      else
      {
        // Mesh all objects with the fast render mesh parameters
        IRhinoAppRenderMeshSettings attr = RhUtil.RhinoApp().AppSettings().RenderMeshSettings();
        OnMeshParameters settings = new OnMeshParameters(attr.FastMeshParameters());
        int mesh_count = 1;
        ArrayMRhinoObjectMesh meshes = new ArrayMRhinoObjectMesh();
        IRhinoCommand.result rhino_rc = RhUtil.RhinoMeshObjects(rhino_objects.ToArray(), ref settings, ref mesh_count, ref meshes);
        if (rhino_rc != IRhinoCommand.result.success)
        {
          return false;
        }

        // Write each mesh
        nCount = meshes.Count();
        for (i = 0; i < nCount; i++)
        {
          el = xmldoc.CreateElement("GeometryModel3D");
          if (null == el)
          {
            return false;
          }

          XmlNode newGeometry = Model3DGroup.AppendChild(el);

          MRhinoObjectMesh m = meshes[i];
          OnMesh sm = m.GetMesh();
          On3dmObjectAttributes attrs = m.m_mesh_attributes;

          // Write the mesh out
          if (!WriteMesh(ref newGeometry, ref sm, ref attrs, false))
          {
            return false;
          }
        }
      }

      return true;
    }

    public bool WriteCamera(ref XmlNode ViewPort3D, ref IOnViewport vp)
    {
      if (null == ViewPort3D || null == vp)
      {
        return false;
      }

      XmlElement el = xmldoc.CreateElement("Viewport3D.Camera");
      if (null == el)
      {
        return false;
      }

      // Add the Viewport3D.Camera node as a child of the Viewport3D node
      XmlNode vpCamera = ViewPort3D.AppendChild(el);
      if (null == vpCamera)
      {
        return false;
      }

      // Projections other than parallel and perspective fall back to a PerspectiveCamera but are
      // written without FieldOfView or Width.
      if (IOn.view_projection.perspective_view == vp.Projection())
      {
        el = xmldoc.CreateElement("PerspectiveCamera");
        if (null == el)
        {
          return false;
        }
      }
      else if (IOn.view_projection.parallel_view == vp.Projection())
      {
        el = xmldoc.CreateElement("OrthographicCamera");
        if (null == el)
        {
          return false;
        }
      }
      else
      {
        el = xmldoc.CreateElement("PerspectiveCamera");
        if (null == el)
        {
          return false;
        }
      }

      // Add the Camera node as a child of the Viewport3D.Camera node
      XmlNode vpCam = vpCamera.AppendChild(el);
      if (null == vpCam)
      {
        return false;
      }

      XmlAttribute pAtt = xmldoc.CreateAttribute("x:Name", "http://schemas.microsoft.com/winfx/2006/xaml");
      if (null == pAtt)
      {
        return false;
      }
      pAtt.InnerXml = "Cam";
      vpCam.Attributes.Append(pAtt);

      if (IOn.view_projection.parallel_view == vp.Projection())
      {
        // Width
        pAtt = xmldoc.CreateAttribute("Width");
        if (null == pAtt)
        {
          return false;
        }

        // An orthographic camera's Width is the horizontal frustum extent, right minus left.
        pAtt.InnerText = string.Format("{0}", vp.FrustumRight() - vp.FrustumLeft());
        vpCam.Attributes.Append(pAtt);
      }
      else if (IOn.view_projection.perspective_view == vp.Projection())
      {
        // Field of View
        double half_diagonal_angle_radians = 0.0, half_vertical_angle_radians = 0.0, half_horizontal_angle_radians = 0.0;
        vp.GetCameraAngle(ref half_diagonal_angle_radians, ref half_vertical_angle_radians, ref half_horizontal_angle_radians);
        pAtt = xmldoc.CreateAttribute("FieldOfView");
        if (null == pAtt)
        {
          return false;
        }

        // WPF FieldOfView is the full horizontal angle in degrees: a half-angle of 0.5236 rad
        // gives 2 × 30 = 60.
        pAtt.InnerText = string.Format("{0}", half_horizontal_angle_radians * 2.0 * 180.0 / OnUtil.On_PI);
        vpCam.Attributes.Append(pAtt);
      }

      On3dPoint pos = vp.CameraLocation();

      // Position attribute
      pAtt = xmldoc.CreateAttribute("Position");
      if (null == pAtt)
      {
        return false;
      }

      pAtt.InnerText = pos.ToString();
      vpCam.Attributes.Append(pAtt);

      // Look direction attribute
      On3dVector rLookAt = vp.CameraDirection();

      pAtt = xmldoc.CreateAttribute("LookDirection");
      if (null == pAtt)
      {
        return false;
      }

      pAtt.InnerText = rLookAt.ToString();
      vpCam.Attributes.Append(pAtt);

      // Up direction attribute
      On3dVector vUp = vp.CameraUp();

      pAtt = xmldoc.CreateAttribute("UpDirection");
      if (null == pAtt)
      {
        return false;
      }

      pAtt.InnerText = vUp.ToString();
      vpCam.Attributes.Append(pAtt);

      return true;
    }

    public bool WriteLight(ref XmlNode LMC, ref IOnLight Light)
    {
      if (null == LMC)
      {
        return false;
      }

      XmlElement pElement = null;
      XmlAttribute att = null;

      // If light is null use defaults
      if (null == Light)
      {
        // Add a new Light element
        pElement = xmldoc.CreateElement("AmbientLight");
        if (null == pElement)
        {
          return false;
        }

        // Add the new LightElement as a child of the LayoutModelContainer node
        XmlNode pNewLight = LMC.AppendChild(pElement);

        if (null == pNewLight)
        {
          return false;
        }

        // Create a Light Color Attribute
        att = xmldoc.CreateAttribute("Color");
        if (null == att)
        {
          return false;
        }

        att.InnerText = "White";
        return true;
      }

      double alpha = Light.Diffuse().FractionAlpha(), r = 0, g = 0, b = 0;
      // An alpha of 0 is treated as fully opaque so lights are not written as invisible.
      if (0 == alpha)
      {
        alpha = 1;
      }

      r = Light.Diffuse().FractionRed();
      g = Light.Diffuse().FractionGreen();
      b = Light.Diffuse().FractionBlue();

      if (Light.IsPointLight())
      {
        // Add a new Light element
        pElement = xmldoc.CreateElement("PointLight");
        if (null == pElement)
        {
          return false;
        }

        // Add the new LightElement as a child of the LayoutModelContainer node
        XmlNode pNewLight = LMC.AppendChild(pElement);

        if (null == pNewLight)
        {
          return false;
        }

        // Add a Light Color Attribute to the new LightObject
        att = xmldoc.CreateAttribute("Color");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("sc#{0} {1} {2} {3}", alpha, r, g, b);
        pNewLight.Attributes.Append(att);

        // Add a Light Position Attribute to the new LightObject
        att = xmldoc.CreateAttribute("Position");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("{0},{1},{2}", Light.Location().x, Light.Location().y, Light.Location().z);
        pNewLight.Attributes.Append(att);

        // Add a Light attenuation Attribute to the new LightObject
        att = xmldoc.CreateAttribute("ConstantAttenuation");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("{0}", Light.Attenuation().x);
        pNewLight.Attributes.Append(att);

        att = xmldoc.CreateAttribute("LinearAttenuation");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("{0}", Light.Attenuation().y);
        pNewLight.Attributes.Append(att);

        att = xmldoc.CreateAttribute("QuadraticAttenuation");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("{0}", Light.Attenuation().z);
        pNewLight.Attributes.Append(att);
      }
      else if (Light.IsSpotLight())
      {
        // Add a new Light element
        pElement = xmldoc.CreateElement("SpotLight");
        if (null == pElement)
        {
          return false;
        }

        // Add the new LightElement as a child of the LayoutModelContainer node
        XmlNode pNewLight = LMC.AppendChild(pElement);

        if (null == pNewLight)
        {
          return false;
        }

        // Add a Light Color Attribute to the new LightObject
        att = xmldoc.CreateAttribute("Color");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("sc#{0} {1} {2} {3}", alpha, r, g, b);
        pNewLight.Attributes.Append(att);

        // Add a Light Position Attribute to the new LightObject
        att = xmldoc.CreateAttribute("Position");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("{0},{1},{2}", Light.Location().x, Light.Location().y, Light.Location().z);
        pNewLight.Attributes.Append(att);

        // Add a Light Direction Attribute to the new LightObject
        att = xmldoc.CreateAttribute("Direction");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("{0},{1},{2}", Light.Direction().x, Light.Direction().y, Light.Direction().z);
        pNewLight.Attributes.Append(att);

        // Add a Light OuterConeAngle Attribute to the new LightObject
        att = xmldoc.CreateAttribute("OuterConeAngle");
        if (null == att)
        {
          return false;
        }

        // Rhino's spot angle is the half-angle, so it is doubled for the full cone: 30 degrees
        // becomes an OuterConeAngle of 60.
        att.InnerText = string.Format("{0}", 2.0 * Light.SpotAngleDegrees());
        pNewLight.Attributes.Append(att);

        // Add a Light InnerConeAngle Attribute to the new LightObject
        att = xmldoc.CreateAttribute("InnerConeAngle");
        if (null == att)
        {
          return false;
        }

        // The hot spot fraction scales the full cone: a 30-degree half-angle with HotSpot 0.5
        // gives an InnerConeAngle of 30.
        att.InnerText = string.Format("{0}", 2.0 * Light.SpotAngleDegrees() * Light.HotSpot());
        pNewLight.Attributes.Append(att);
      }
      else if (Light.IsDirectionalLight())
      {
        // Add a new Light element
        pElement = xmldoc.CreateElement("DirectionalLight");
        if (null == pElement)
        {
          return false;
        }

        // Add the new LightElement as a child of the LayoutModelContainer node
        XmlNode pNewLight = LMC.AppendChild(pElement);

        if (null == pNewLight)
        {
          return false;
        }

        // Add a Light Color Attribute to the new LightObject
        att = xmldoc.CreateAttribute("Color");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("sc#{0} {1} {2} {3}", alpha, r, g, b);
        pNewLight.Attributes.Append(att);

        // Directional lights in Rhino do not have a position
        // and only effect a small part of an object defined by
        // a hotspot. It is a directional light that uses the full
        // geometry like sunlight

        // Add a Direction Attribute to the new LightObject
        att = xmldoc.CreateAttribute("Direction");
        if (null == att)
        {
          return false;
        }

        On3dVector vLightDir = Light.Direction();
        att.InnerText = string.Format("{0},{1},{2}", vLightDir.x, vLightDir.y, vLightDir.z);
        pNewLight.Attributes.Append(att);
      }
      else
      {
        // Light types that are not point, spot or directional make WriteLight fail; WriteMyFile
        // leaves such lights out before calling it.
        return false;
      }

      return true;
    }

    public string GetUniqueName(ref string NameIn)
    {
      int i = 2;
      string o = NameIn;

      // The list stays sorted after every insert, which BinarySearch requires. A repeated name
      // gets a numeric suffix starting at 2: "Box", "Box_2", "Box_3".
      while (0 <= m_UniqueNameList.BinarySearch(o, cmp))
      {
        o = string.Format("{0}_{1}", NameIn, i++);
      }

      m_UniqueNameList.Add(o);
      m_UniqueNameList.Sort(cmp);

      return o;
    }

    public bool WriteMaterial(ref XmlNode GeometryModel3D_Material, ref IRhinoMaterial mat)
    {
      if (null == GeometryModel3D_Material || null == mat)
      {
        return false;
      }

      // Create new Material node
      XmlElement el = xmldoc.CreateElement("MaterialGroup");
      if (null == el)
      {
        return false;
      }

      XmlNode Material_MaterialGroup = GeometryModel3D_Material.AppendChild(el);
      XmlAttribute att = null;

      // The DiffuseMaterial and SpecularMaterial are used to describe color and reflection,
      // while the EmissiveMaterial property is used to describe self-illumination effects. 

      // Diffuse Material node
      el = xmldoc.CreateElement("DiffuseMaterial");
      if (null == el)
      {
        return false;
      }

      XmlNode Material_MaterialGroup_DiffuseMaterial = Material_MaterialGroup.AppendChild(el);
      if (null == Material_MaterialGroup_DiffuseMaterial)
      {
        return false;
      }

      // Is this a textured material?
      if (0 == mat.m_textures.Count() || false == mat.m_textures[0].m_bOn)
      {
        // Diffuse material brush node
        el = xmldoc.CreateElement("DiffuseMaterial.Brush");
        XmlNode Brush = Material_MaterialGroup_DiffuseMaterial.AppendChild(el);
        if (null == Brush)
        {
          return false;
        }

        // A solid color brush describes a Brush that paints an area with a single color
        el = xmldoc.CreateElement("SolidColorBrush");
        XmlNode SolidBrush = Brush.AppendChild(el);
        if (null == SolidBrush)
        {
          return false;
        }

        // Add a color attribute
        att = xmldoc.CreateAttribute("Color");
        if (null == att)
        {
          return false;
        }
        att.InnerText = string.Format("#{0}{1}{2}",
                                        mat.m_diffuse.Red().ToString("X2"),
                                        mat.m_diffuse.Green().ToString("X2"),
                                        mat.m_diffuse.Blue().ToString("X2"));
        SolidBrush.Attributes.Append(att);

        // Opacity is written only when the material has transparency: a transparency of 0.25 gives
        // an opacity of 0.75.
        if (0 != mat.m_transparency)
        {
          // Add an opacity attribute
          att = xmldoc.CreateAttribute("Opacity");
          if (null == att)
          {
            return false;
          }
          att.InnerText = string.Format("{0}", 1 - mat.m_transparency);
          SolidBrush.Attributes.Append(att);
        }
      }
      else // We have a texture definition
      {
        att = xmldoc.CreateAttribute("Color");
        if (null == att)
        {
          return false;
        }

        double alpha = mat.m_diffuse.FractionAlpha(), r = 0, g = 0, b = 0;
        if (0 == alpha)
        {
          alpha = 1;
        }

        r = mat.m_diffuse.FractionRed();
        g = mat.m_diffuse.FractionGreen();
        b = mat.m_diffuse.FractionBlue();

        att.InnerText = string.Format("sc#{0} {1} {2} {3}", alpha, r, g, b);
        Material_MaterialGroup_DiffuseMaterial.Attributes.Append(att);

        // Add a Texture
        el = xmldoc.CreateElement("DiffuseMaterial.Brush");
        XmlNode SolidColorBrush_DiffuseBrushTexture1 = Material_MaterialGroup_DiffuseMaterial.AppendChild(el);
        if (null == Material_MaterialGroup_DiffuseMaterial)
        {
          return false;
        }

        // Add the bitmap brush image
        el = xmldoc.CreateElement("ImageBrush");
        XmlNode SolidBrush_DiffuseBrushImageTexture1 = SolidColorBrush_DiffuseBrushTexture1.AppendChild(el);
        if (null == SolidBrush_DiffuseBrushImageTexture1)
        {
          return false;
        }

        // Add an image source attribute
        att = xmldoc.CreateAttribute("ImageSource");
        if (null == att)
        {
          return false;
        }

        // The texture file path is written as given, so the page only shows the texture where that
        // path can be resolved.
        att.InnerText = mat.m_textures[0].m_filename;
        SolidBrush_DiffuseBrushImageTexture1.Attributes.Append(att);
      }

      // Specular Material node
      if (0 < mat.m_shine)
      {
        el = xmldoc.CreateElement("SpecularMaterial");
        if (null == el)
        {
          return false;
        }

        XmlNode Material_MaterialGroup_SpecularMaterial = Material_MaterialGroup.AppendChild(el);
        if (null == Material_MaterialGroup_SpecularMaterial)
        {
          return false;
        }

        // Specular material brush node
        el = xmldoc.CreateElement("SpecularMaterial.Brush");
        XmlNode SpecularBrush = Material_MaterialGroup_SpecularMaterial.AppendChild(el);
        if (null == SpecularBrush)
        {
          return false;
        }

        // A solid color brush describes a Brush that paints an area with a single color
        el = xmldoc.CreateElement("SolidColorBrush");
        XmlNode SolidBrush2 = SpecularBrush.AppendChild(el);
        if (null == SolidBrush2)
        {
          return false;
        }

        // Add a color attribute
        att = xmldoc.CreateAttribute("Color");
        if (null == att)
        {
          return false;
        }

        att.InnerText = string.Format("#{0}{1}{2}",
                            mat.m_specular.Red().ToString("X2"),
                            mat.m_specular.Green().ToString("X2"),
                            mat.m_specular.Blue().ToString("X2"));
        SolidBrush2.Attributes.Append(att);

        // This is the specular power. If this value is 0, the brush paints with no specular reflection.
        // As the value increases, the surface becomes increasingly glossy
        att = xmldoc.CreateAttribute("SpecularPower");
        if (null == att)
        {
          return false;
        }

        att.InnerText = mat.m_shine.ToString();
        Material_MaterialGroup_SpecularMaterial.Attributes.Append(att);
      }

      // Emissive Material node
      el = xmldoc.CreateElement("EmissiveMaterial");
      if (null == el)
      {
        return false;
      }

      XmlNode Material_MaterialGroup_EmissiveMaterial = Material_MaterialGroup.AppendChild(el);
      if (null == Material_MaterialGroup_EmissiveMaterial)
      {
        return false;
      }

      // Emissive material brush node
      el = xmldoc.CreateElement("EmissiveMaterial.Brush");
      XmlNode EmissiveBrush = Material_MaterialGroup_EmissiveMaterial.AppendChild(el);
      if (null == EmissiveBrush)
      {
        return false;
      }

      // A solid color brush describes a Brush that paints an area with a single color
      el = xmldoc.CreateElement("SolidColorBrush");
      XmlNode SolidBrush3 = EmissiveBrush.AppendChild(el);
      if (null == SolidBrush3)
      {
        return false;
      }

      // Add a color attribute
      att = xmldoc.CreateAttribute("Color");
      if (null == att)
      {
        return false;
      }

      att.InnerText = string.Format("#{0}{1}{2}",
                          mat.m_emission.Red().ToString("X2"),
                          mat.m_emission.Green().ToString("X2"),
                          mat.m_emission.Blue().ToString("X2"));
      SolidBrush3.Attributes.Append(att);

      return true;
    }
  }
}
