using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Imaging;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Rhino.WindowsAPI
{
  /// <summary>
  /// Base class for all Rhino file dialogs
  /// </summary>
  public abstract class RhinoFileDialog
  {
    /// <summary>
    /// Called when the "Options..." button is pressed
    /// </summary>
    protected OptionsClickedDelegate m_options_clicked_callback;
    /// <summary>
    /// Called when the selection changes. Use this to determine if the "OPtions..." button should be enabled
    /// </summary>
    protected OptionsEnabledDelegate m_options_enabled_callback;
    /// <summary>
    /// The wrapped common file dialog
    /// </summary>
    protected CommonFileDialog m_dlg;
    /// <summary>
    /// The "Options..." button
    /// </summary>
    protected CommonFileDialogButton m_btnOptions = new CommonFileDialogButton("btnOptions", UI.Localization.LocalizeString("Options...",4));
    /// <summary>
    /// The filter list used for the open and save dialogs
    /// </summary>
    protected List<CommonFileDialogFilter> m_filters = new List<CommonFileDialogFilter>();
    /// <summary>
    /// Hooked up the functions to show Options. If optionsEnableCheck is null, the "Options..." will
    /// always be enabled. 
    /// </summary>
    /// <param name="optionsEnableCheck"></param>
    /// <param name="optionsClicked"></param>
    public void SetOptionsCallbacks(OptionsEnabledDelegate optionsEnableCheck, OptionsClickedDelegate optionsClicked)
    {
      m_options_clicked_callback = optionsClicked;
      m_options_enabled_callback = optionsEnableCheck;
    }
    /// <summary>
    /// Added file type display and filter
    /// </summary>
    /// <param name="displayText"></param>
    /// <param name="extensionList"></param>
    public void AddFileType(string displayText, string extensionList)
    {
      CommonFileDialogFilter filter = new CommonFileDialogFilter(displayText, extensionList);
      filter.ShowExtensions = false;
      m_filters.Add(filter);
    }
    /// <summary>
    /// Update the options button status on SelecionChange events for the file type combo box
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void m_dlg_SelectionChanged(object sender, EventArgs e)
    {
      bool enabled = true;
      // With no enable callback, the Options button stays visible for every file type. The
      // callback controls Visible, not Enabled.
      if (m_options_enabled_callback != null)
      {
        // This index is 1-based, matching what OptionsClickedDelegate receives.
        enabled = m_options_enabled_callback(m_dlg.SelectedFileTypeIndex);
      }
      m_btnOptions.Visible = enabled;
    }
    /// <summary>
    /// Button click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void m_btnOptions_Click(object sender, EventArgs e)
    {
      if (m_options_clicked_callback != null)
      {
        m_options_clicked_callback(m_dlg.SelectedFileTypeIndex);
      }
    }
    /// <summary>
    /// Index of selected filter/file type.
    /// </summary>
    public int SelectedFileTypeIndex
    {
      get { return m_dlg.SelectedFileTypeIndex; }
    }
    /// <summary>
    /// Show the dialog using the previously specified settings
    /// </summary>
    /// <returns>Success or failure of operation.</returns>
    public CommonFileDialogResult ShowDialog()
    {
      // Filters and extra controls are attached to the wrapped dialog here, so they must be
      // configured before ShowDialog is called.
      PrepareForShow();
      CommonFileDialogResult rc = m_dlg.ShowDialog();

      // Only open dialogs remember the filter, and only on OK. A cancelled dialog leaves the
      // stored index unchanged.
      if (rc == CommonFileDialogResult.Ok && this is RhinoFileOpenDialog)
      {
        var open_dlg = this as RhinoFileOpenDialog;
        open_dlg.SaveSelectedFilterIndex();
      }

      return rc;
    }
    /// <summary>
    /// Show the dialog using the previously specified settings
    /// </summary>
    /// <param name="ownerWindowHandle">
    /// Win32 window handle of the dialog's owner window. 
    /// In other words, the parent window.
    /// </param>
    /// <returns>Success or failure of operation.</returns>
    public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
    {
      PrepareForShow();
      CommonFileDialogResult rc = m_dlg.ShowDialog(ownerWindowHandle);

      if (rc == CommonFileDialogResult.Ok && this is RhinoFileOpenDialog)
      {
        var open_dlg = this as RhinoFileOpenDialog;
        open_dlg.SaveSelectedFilterIndex();
      }

      return rc;
    }

    /// <summary>
    /// Show the dialog using the previously specified settings
    /// </summary>
    /// <param name="window">Window to use for parent window.</param>
    /// <returns>Success or failure of operation.</returns>
    public CommonFileDialogResult ShowDialog(System.Windows.Window window)
    {
      PrepareForShow();
      CommonFileDialogResult rc = m_dlg.ShowDialog(window);

      if (rc == CommonFileDialogResult.Ok && this is RhinoFileOpenDialog)
      {
        var open_dlg = this as RhinoFileOpenDialog;
        open_dlg.SaveSelectedFilterIndex();
      }

      return rc;
    }

    /// <summary>
    /// Show the dialog using the previously specified settings
    /// </summary>
    /// <param name="parentWindow">Win32 window to use for the dialog's parent.</param>
    /// <returns>Success or failure of operation.</returns>
    public CommonFileDialogResult ShowDialog(IWin32Window parentWindow)
    {
      // parentWindow must not be null, since its Handle is read.
      CommonFileDialogResult rc = ShowDialog(parentWindow.Handle);

      if (rc == CommonFileDialogResult.Ok && this is RhinoFileOpenDialog)
      {
        var open_dlg = this as RhinoFileOpenDialog;
        open_dlg.SaveSelectedFilterIndex();
      }

      return rc;
    }
    /// <summary>
    /// Get/set the dialog's initial directory. If this property is set to null or String.Empty, or if the folder does not exist, 
    /// the dialog defaults to the last directory that was open.
    /// </summary>
    public string InitialDirectory
    {
      get { return m_dlg.InitialDirectory; }
      set { m_dlg.InitialDirectory = value; }
    }

    /// <summary>
    /// 1-based index of initial File filter to use when the dialog appears.
    /// </summary>
    public int InitialFilterIndex
    {
      get;
      set;
    } 
    /// <summary>
    /// The dialog title appears in the title bar of the dialog.
    /// </summary>
    public string Title
    {
      get { return m_dlg.Title; }
      set { m_dlg.Title = value; }
    }
    /// <summary>
    /// Called before the dialog is to show, each class does things differently but they all 
    /// need to add their file type filter
    /// </summary>
    protected abstract void PrepareForShow();
  }

  /// <summary>
  /// Common file open dialog
  /// </summary>
  public class RhinoFileOpenDialog : RhinoFileDialog
  {
    /// <summary>
    /// Shared by every open dialog in the process and created on first save. It maps a filter set
    /// to the 1-based filter index last accepted with OK, so the next dialog with the same filters
    /// starts on that type.
    /// </summary>
    static Dictionary<string, int> previous_open_filters;

    internal void SaveSelectedFilterIndex()
    {
      string key = FiltersAsKey();
      if( previous_open_filters == null )
        previous_open_filters = new Dictionary<string, int>();
      previous_open_filters[key] = m_dlg.SelectedFileTypeIndex;
    }

    /// <summary>
    /// The key is the display names joined with no separator, so "AB"+"C" and "A"+"BC" give the
    /// same key. An empty filter list gives an empty key.
    /// </summary>
    string FiltersAsKey()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      for( int i=0;i<m_filters.Count;i++ )
      {
        sb.Append(m_filters[i].DisplayName);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Create a file open dialog
    /// </summary>
    public RhinoFileOpenDialog()
    {
      m_dlg = new CommonOpenFileDialog();
    }
    /// <summary>
    /// Reads the installed plug-ins in the "Plug-ins" registry key, searching for any registered 
    /// file types that can be imported. 
    /// </summary>
    public void ReadFileTypesFromRegistry() 
    {
      m_filters.AddRange(RhinoRegistry.ReadFileTypesFromRegistry(RhinoPluginType.FileImport));
    }

    /// <summary>
    /// Called when the dialog is about to be shown
    /// </summary>
    protected override void PrepareForShow()
    {
      int count = 0;
      foreach (CommonFileDialogFilter filter in m_filters)
      {
        // Extensions are hidden even on filters read from the registry that never went through
        // AddFileType.
        filter.ShowExtensions = false;
        count++;
        // if this is the last filter in the list and it contains a lot of extensions
        // the display wildcard needs to be set manually to the default "*.*" to avoid
        // losing the extension wildcard display due not ShowExtension being false
        if ((count == m_filters.Count) && (filter.Extensions.Count > 10))
          filter.DisplayName = filter.DisplayName + " (*.*)";
        m_dlg.Filters.Add(filter);
      }
      // Only an explicit index of 2 or more overrides the remembered one, so an InitialFilterIndex
      // of 0 or 1 lets the remembered filter win. Both values are 1-based.
      if (InitialFilterIndex > 1 && InitialFilterIndex <= m_filters.Count)
        m_dlg.InitialFileOpenFilterIndex = InitialFilterIndex;
      else if( previous_open_filters != null )
      {
        string key = FiltersAsKey();
        int idx;
        // A remembered index is used only while it still falls within 1..Count for the current
        // list.
        if( previous_open_filters.TryGetValue(key, out idx) && idx > 0 && idx <= m_filters.Count)
        {
          m_dlg.InitialFileOpenFilterIndex = idx;
        }
      }

      // add "Options..." button, if specified.
      if (m_options_clicked_callback != null)
      {
        m_dlg.Controls.Add(m_btnOptions);
        m_btnOptions.Click += m_btnOptions_Click;
        m_dlg.SelectionChanged += m_dlg_SelectionChanged;
      }
    }

    /// <summary>
    /// Full path to file the user selected.
    /// </summary>
    public string FileName
    {
      get { return m_dlg.FileName; }
    }

    /// <summary>
    /// DefaultFilename get/set
    /// </summary>
    public string DefaultFileName
    {
      get { return m_dlg.DefaultFileName; }
      set 
      { 
        // A full path is split in two. Example: "C:\a\b.3dm" sets the default name to "b.3dm" and
        // the initial folder to "C:\a". A bare file name leaves InitialDirectory untouched.
        m_dlg.DefaultFileName = System.IO.Path.GetFileName(value);
        string foldername = System.IO.Path.GetDirectoryName(value);
        if( !String.IsNullOrWhiteSpace(foldername))
          m_dlg.InitialDirectory = foldername;
      }
    }

  }
  /// <summary>
  /// Common file save dialog
  /// </summary>
  public class RhinoFileSaveDialog : RhinoFileDialog
  {
    enum file_dialog_type
    {
      open_dialog = 0,
      open_template_dialog,
      open_bitmap_dialog,
      open_rhino_only_dialog,
      open_toolbar_collection_dialog,
      open_text_file_dialog,
      open_worksession_dialog,
      import_dialog,
      attach_dialog,
      load_plug_in_dialog,
      save_dialog,
      save_small_dialog,
      save_template_dialog,
      save_bitmap_dialog,
      export_dialog,
      save_symbol_dialog,
      save_toolbar_collection_dialog,
      save_text_file_dialog,
      save_worksession_dialog,
      save_current_toolbar_collection_only_dialog,
      file_dialog_type_count
    };
    /// <summary>
    /// -1 is not one of file_dialog_type, so an unset type takes the default branch and shows the
    /// save-small, geometry-only and textures group.
    /// </summary>
    private int m_FileDialogType = -1;
    private readonly CommonFileDialogCheckBox m_chkSaveSmall;
    private readonly CommonFileDialogCheckBox m_chkSaveGeometryOnly;
    private readonly CommonFileDialogCheckBox m_chkSaveTextures;
    private readonly CommonFileDialogCheckBox m_chkTransparentBackground;
    private bool m_AddTransparentBackgroundControl = false;
    /// <summary>
    /// Create a file save dialog
    /// </summary>
    public RhinoFileSaveDialog()
    {
      m_chkSaveSmall = new CommonFileDialogCheckBox("chkSaveSmall", UI.Localization.LocalizeString("Save Small",1), false);
      m_chkSaveGeometryOnly = new CommonFileDialogCheckBox("chkSaveGeomOnly", UI.Localization.LocalizeString("Save Geometry Only", 2), false);
      m_chkSaveTextures = new CommonFileDialogCheckBox("chkSaveTextxures", UI.Localization.LocalizeString("Save Textures", 3), false);
      m_chkTransparentBackground = new CommonFileDialogCheckBox("chkTransparentBackground", UI.Localization.LocalizeString("Transparent background", 9), false);
      CommonSaveFileDialog d = new CommonSaveFileDialog();
      m_dlg = d;
      // The save dialog asks before replacing an existing file and requires the target folder to
      // exist.
      d.OverwritePrompt = true;
      d.EnsurePathExists = true;
    }

    // This method is updating the Save Small, Save Geometry Only, and Save Textures options 
    // each time the m_chkSaveGeometryOnly is changed
    private void m_chkSaveGeometryOnly_CheckedChanged(object sender, EventArgs e)
    {
      var visible = !m_chkSaveGeometryOnly.IsChecked;
      m_chkSaveSmall.Visible = visible;
      m_chkSaveTextures.Visible = visible;
    }

    /// <summary>
    /// Reads the installed plug-ins in the "Plug-ins" registry key, searching for any registered 
    /// file types that can be exported. 
    /// </summary>
    public void ReadFileTypesFromRegistry()
    {
      // always add the Rhino file type first
      m_filters.Clear();
      // The Clear above discards anything added with AddFileType first. The four model versions
      // share "*.3dm" and take indexes 1 to 4 (Version 5 down to Version 2), so callers reading
      // SelectedFileTypeIndex depend on this order. Plug-in types start at index 5.
      m_filters.Add(new CommonFileDialogFilter(UI.Localization.LocalizeString("Rhino 3D Model - Version 5",5), "*.3dm"));
      m_filters.Add(new CommonFileDialogFilter(UI.Localization.LocalizeString("Rhino 3D Model - Version 4",6), "*.3dm"));
      m_filters.Add(new CommonFileDialogFilter(UI.Localization.LocalizeString("Rhino 3D Model - Version 3", 7), "*.3dm"));
      m_filters.Add(new CommonFileDialogFilter(UI.Localization.LocalizeString("Rhino 3D Model - Version 2", 8), "*.3dm"));

      // then the plug-in file types, sorted by name
      List<CommonFileDialogFilter> plugin_filters = new List<CommonFileDialogFilter>(RhinoRegistry.ReadFileTypesFromRegistry(RhinoPluginType.FileExport));
      // The sort is by display name with a culture-sensitive string comparison.
      plugin_filters.Sort((c1, c2) => c1.DisplayName.CompareTo(c2.DisplayName));
      m_filters.AddRange(plugin_filters);
    }

    /// <summary>
    /// Called when the dialog is about to be shown
    /// </summary>
    protected override void PrepareForShow()
    {
      foreach (CommonFileDialogFilter filter in m_filters)
      {
        m_dlg.Filters.Add(filter);
      }
      
      CommonFileDialogGroupBox controlGroup = null;

      // Only the types listed below suppress the model-save checkboxes. Every other value,
      // including unset or out-of-range ones, gets them.
      switch( FileDialgType )
      {
        case (int)file_dialog_type.save_bitmap_dialog:
        case (int)file_dialog_type.save_symbol_dialog:
        case (int)file_dialog_type.save_toolbar_collection_dialog:
        case (int)file_dialog_type.save_text_file_dialog:
        case (int)file_dialog_type.save_worksession_dialog:
        case (int)file_dialog_type.save_current_toolbar_collection_only_dialog:
          break;
        default:
          controlGroup = new CommonFileDialogGroupBox();
          controlGroup.Items.Add(m_chkSaveSmall);
          controlGroup.Items.Add(m_chkSaveGeometryOnly);
          controlGroup.Items.Add(m_chkSaveTextures);
          break;
      }

      if (AddTransparentBackgroundControl)
      {
        // For types without the model group, the transparent background box gets a group of its
        // own.
        if( controlGroup == null )
          controlGroup = new CommonFileDialogGroupBox();
        controlGroup.Items.Add(m_chkTransparentBackground);
      }

      if (controlGroup != null)
        m_dlg.Controls.Add(controlGroup);

      // add "Options..." button, if specified.
      if (m_options_clicked_callback != null)
      {
        m_dlg.Controls.Add(m_btnOptions);
        m_btnOptions.Click += m_btnOptions_Click;
        m_dlg.SelectionChanged += m_dlg_SelectionChanged;
      }

      if (AddTransparentBackgroundControl)
      {
        m_dlg.SelectionChanged += m_dlg_SelectionChanged_AddTransparentBackground;
      }

      // Checking Save Geometry Only hides Save Small and Save Textures. Unchecking it shows them
      // again.
      m_chkSaveGeometryOnly.CheckedChanged += m_chkSaveGeometryOnly_CheckedChanged;

      if (InitialFilterIndex > 1 && InitialFilterIndex <= m_filters.Count)
        m_dlg.InitialFileOpenFilterIndex = InitialFilterIndex;
      string default_extension = InitialDefaultExtension;
      if (string.IsNullOrEmpty(default_extension))
      {
        // InitialFilterIndex is 1-based. Example: 3 selects m_filters[2], and 0 or a negative
        // value falls back to the first filter. The chosen filter must have at least one
        // extension, since Extensions[0] is read.
        int index = InitialFilterIndex - 1;
        if (index < 0)
          index = 0;
        if (index < m_filters.Count)
          default_extension = m_filters[index].Extensions[0];
      }
      if( !string.IsNullOrEmpty(default_extension) )
        m_dlg.InitialDefaultExtension = default_extension;
    }

    /// <summary>
    /// SelectionChanged handler used when the dialog is configured to ask if the 
    /// resulting image should have a transparent background
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void m_dlg_SelectionChanged_AddTransparentBackground(object sender, EventArgs e)
    {
      // The 1-based dialog index maps to m_filters because PrepareForShow added m_filters to the
      // dialog in the same order. An index of 0 gives -1, which leaves the checkbox disabled.
      int index = m_dlg.SelectedFileTypeIndex > 0 ? m_dlg.SelectedFileTypeIndex - 1 : -1;
      CommonFileDialogFilter filter = null;
      if (index >= 0 && index < m_filters.Count)
        filter = m_filters[index];
      bool enabled = false;
      if (filter != null)
      {
        foreach (string ext in filter.Extensions)
        {
          // The first extension whose format can carry alpha enables the box. Extensions must be
          // bare names such as "png", with no dot or wildcard, to match PixelFormatFromExtension.
          enabled = ImageFormatSupportsAlpha(PixelFormatFromExtension(ext));
          if (enabled) break;
        }
      }
      m_chkTransparentBackground.Enabled = enabled;
    }

    /// <summary>
    /// Any format not listed here, including MemoryBmp returned for unknown extensions, counts as
    /// having no alpha.
    /// </summary>
    private static bool ImageFormatSupportsAlpha(ImageFormat imageFormat)
    {
      return imageFormat.Equals(ImageFormat.Png) ||
        imageFormat.Equals(ImageFormat.Bmp) ||
        imageFormat.Equals(ImageFormat.Gif) ||
        imageFormat.Equals(ImageFormat.Tiff);
    }

    private static ImageFormat PixelFormatFromExtension(string extension)
    {
      // bmp - Windows bitmap image
      if (extension.Equals("Bmp", StringComparison.OrdinalIgnoreCase))
        return ImageFormat.Bmp;

      // emf - Windows extended metafile
      if (extension.Equals("Emf", StringComparison.OrdinalIgnoreCase))
        return ImageFormat.Emf;

      // exif - EXIF image
      if (extension.Equals("Exif", StringComparison.OrdinalIgnoreCase))
        return ImageFormat.Exif;

      // gif - Graphic Interchange Format image
      if (extension.Equals("Gif", StringComparison.OrdinalIgnoreCase) ||
          extension.Equals("Giff", StringComparison.OrdinalIgnoreCase))
        return ImageFormat.Gif;

      // jpeg - Joint Photographic Experts Group image
      if (extension.Equals("Jpeg", StringComparison.OrdinalIgnoreCase) ||
          extension.Equals("jpg", StringComparison.OrdinalIgnoreCase))
        return ImageFormat.Jpeg;

      // png - Portable Network Graphic image
      if (extension.Equals("Png", StringComparison.OrdinalIgnoreCase))
        return ImageFormat.Png;

      // tiff - Tagged Image File Format image
      if (extension.Equals("Tiff", StringComparison.OrdinalIgnoreCase) ||
          extension.Equals("tif", StringComparison.OrdinalIgnoreCase))
        return ImageFormat.Tiff;

      // wmf - Windows Meta File image
      if (extension.Equals("Wmf", StringComparison.OrdinalIgnoreCase))
        return ImageFormat.Wmf;

      // default to bmp
      return ImageFormat.MemoryBmp;
    }

    /// <summary>
    /// Read/Write "Save Small?" Control
    /// </summary>
    public bool SaveSmall
    {
      get { return m_chkSaveSmall.IsChecked; }
      set
      {
        m_chkSaveSmall.IsChecked = value;
      }
    }
    /// <summary>
    /// Read/Write "Save Geometry only?" control
    /// </summary>
    public bool SaveGeometryOnly
    {
      get { return m_chkSaveGeometryOnly.IsChecked; }
      set
      {
        m_chkSaveGeometryOnly.IsChecked = value;
      }
    }
    /// <summary>
    /// Read/Write "Save Textures?" control
    /// </summary>
    public bool SaveTextures
    {
      get { return m_chkSaveTextures.IsChecked; }
      set
      {
        m_chkSaveTextures.IsChecked = value;
      }
    }

    /// <summary>
    /// Controls which controls will be enabled for the Save Dialog
    /// </summary>
    public int FileDialgType 
    {
      get { return m_FileDialogType; }
      set { m_FileDialogType = value; }
    }

    /// <summary>
    /// Read/Write "Transparent Background" checkbox
    /// </summary>
    public bool TransparentBitampBackgroundChecked
    {
      get { return m_chkTransparentBackground.IsChecked; }
      set { m_chkTransparentBackground.IsChecked = value; }
    }

    /// <summary>
    /// When set to true, this control adds the "Transparent Background" control
    /// to the bitmap save dialog.
    /// </summary>
    public bool AddTransparentBackgroundControl
    {
      get { return m_AddTransparentBackgroundControl; }
      set { m_AddTransparentBackgroundControl = value; }
    }

    /// <summary>
    /// Full path to file the user selected.
    /// </summary>
    public string FileName
    {
      get 
      {
        // If the typed extension matches any filter's extension, case-insensitively and not only
        // the selected filter's, the name is returned unchanged. Otherwise the selected filter's
        // first extension is appended.
        string filename = m_dlg.FileName;
        // See if the filename they typed ends with a valid file extension.
        string filepath_extension = System.IO.Path.GetExtension(filename);
        if (!String.IsNullOrWhiteSpace(filepath_extension))
        {
          // Remove if present
          if (filepath_extension.StartsWith("."))
            filepath_extension = filepath_extension.Substring(1);
          bool found = false;
          for (int i = 0; i < m_filters.Count; i++)
          {
            if (found)
              break;
            for (int j = 0; j < m_filters[i].Extensions.Count; j++)
            {
              string file_type = m_filters[i].Extensions[j];
              if (String.Compare(file_type, filepath_extension, true) == 0)
              {
                found = true;
                break;
              }
            }
          }
          // An extension unknown to every filter is treated as part of the name. Example:
          // "part.step" with no step filter and the 3dm filter selected becomes "part.step.3dm".
          if (!found)
            filepath_extension = null;
        }

        if (String.IsNullOrWhiteSpace(filepath_extension))
        {
          // A filter must be selected here. An index of 0 would read m_filters[-1].
          int filter_index = this.SelectedFileTypeIndex - 1;
          string file_extension = m_filters[filter_index].Extensions[0];
          // Wildcard extensions such as "*" are never appended.
          if ( !file_extension.EndsWith("*"))
          {
            // This avoids a doubled dot. Example: "part." plus "3dm" gives "part.3dm", and "part"
            // plus "3dm" gives "part.3dm".
            if (filename.EndsWith(".") || file_extension.StartsWith("."))
              filename += file_extension;
            else
              filename += "." + file_extension;
          }
        }
        return filename;
      }
    }
    /// <summary>
    /// DefaultFilename get/set
    /// </summary>
    public string DefaultFileName
    {
      get { return m_dlg.DefaultFileName; }
      set
      {
        // Must strip off the directory portion!
        m_dlg.DefaultFileName = System.IO.Path.GetFileName(value);
      }
    }

    /// <summary>
    /// The default file extension to be added to file names if the user does not include an extension.
    /// </summary>
    public string InitialDefaultExtension
    {
      get;
      set;
    }
  }

  internal static class RhinoRegistry
  {
    private static CommonFileDialogFilter[] GetFileTypeFromPluginRegistry(Microsoft.Win32.RegistryKey plugin, RhinoPluginType type)
    {
      List<CommonFileDialogFilter> filters = new List<CommonFileDialogFilter>();
      if (null == plugin) return null;
      // Type must be stored as a DWORD. A value of any other kind makes the cast yield null, and
      // the plug-in is skipped.
      int? plugin_type = plugin.GetValue("Type") as int?;
      if (plugin_type == null) return null;
      // The match is exact equality, not a flag test, so a Type of 6 matches neither FileExport
      // (2) nor FileImport (4).
      if (plugin_type != (int)type) return null;
      using Microsoft.Win32.RegistryKey filetypes = plugin.OpenSubKey("FileTypes");
      if (filetypes == null) return null;
      // Each value name is the display text and its data is the extension pattern. Non-string data
      // is ignored.
      foreach (string subkey_name in filetypes.GetValueNames())
      {
        string filter = filetypes.GetValue(subkey_name) as string;
        if (filter != null)
        {
          string display_text = subkey_name;
          // The pattern part of the name is cut off. Example: "STEP (*.stp)" becomes "STEP". The
          // extension list is lowercased.
          if (subkey_name.Contains("(*"))
            display_text = subkey_name.Substring(0, subkey_name.IndexOf("(*"));
          filters.Add(new CommonFileDialogFilter(display_text.Trim(), filter.ToLowerInvariant()));
        }
      }
      return filters.ToArray();
    }
    public static CommonFileDialogFilter[] ReadFileTypesFromRegistry(RhinoPluginType type)
    {
      List<CommonFileDialogFilter> filters = new List<CommonFileDialogFilter>();
      string plugins_key = null;
      // 64-bit and 32-bit processes read separate plug-in keys.
      if (Environment.Is64BitProcess)
        plugins_key = ("Software\\TelteRa\\Rhinoceros\\5.0x64\\Plug-ins");
      else
        plugins_key = ("Software\\TelteRa\\Rhinoceros\\5.0\\Plug-ins");

      // Open up all the registered plug-ins in the Local Machine hive
      using Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(plugins_key);
      if (null != baseKey)
      {
        // OpenSubKey can return null. GetFileTypeFromPluginRegistry returns null for that, and the
        // entry is skipped.
        foreach (string key in baseKey.GetSubKeyNames())
        {
          using Microsoft.Win32.RegistryKey plugin = baseKey.OpenSubKey(key);
          var plugin_filetypes = GetFileTypeFromPluginRegistry(plugin, type);
          if (plugin_filetypes != null)
            filters.AddRange(plugin_filetypes);
        }
      }

      // "or" in any entries in the CurrentUser hive
      using Microsoft.Win32.RegistryKey baseKeyCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(plugins_key);
      // Current-user entries are appended after the local-machine ones with no duplicate check, so
      // a plug-in registered in both hives contributes its types twice.
      if (null != baseKeyCU)
      {
        foreach (string key in baseKeyCU.GetSubKeyNames())
        {
          using Microsoft.Win32.RegistryKey plugin = baseKeyCU.OpenSubKey(key);
          var plugin_filetypes = GetFileTypeFromPluginRegistry(plugin, type);
          if (plugin_filetypes != null)
            filters.AddRange(plugin_filetypes);
        }
      }

      return filters.ToArray();
    }
  }

  internal enum FileType
  {
    Unknown = 0,
    Original = 1,
    Autosave = 2,
    EmergencySave = 3
  }

  internal enum RecoveryAction
  {
    None = 0,
    OpenEmergencySave = 1,
    OpenAutosave = 2,
    OpenOriginal = 3,
    OpenAll = 4
  }

  internal enum RhinoPluginType
  {
    /// <summary>
    /// These values are compared directly with the registry "Type" DWORD.
    /// </summary>
    FileExport = 2,
    FileImport = 4
  };

  /// <summary>
  /// Called when the user presses the "Options.." button on a file dialog
  /// </summary>
  /// <param name="filterIndex">
  /// The 1-based index of the currently selected filter
  /// </param>
  public delegate void OptionsClickedDelegate(int filterIndex);
  /// <summary>
  /// Called when the user changes the "Save as File Type" combobox, used to determine if the "Options..." button should be enabled
  /// </summary>
  /// <param name="filterIndex"></param>
  /// <returns>
  /// True if Options is enabled and you want it to be clickable, false if it should be disabled
  /// </returns>
  public delegate bool OptionsEnabledDelegate(int filterIndex);
}

namespace Rhino.UI
{
  /// <summary>
  /// Rhino measurements pick lists and dialogs use this UI/Localized enumeration.
  /// </summary>
  public enum DistanceDisplayMode
  {
    /// <summary>Decimal format with 2 or 3 decimal places.</summary>
    Decimal,
    /// <summary>fractional format with 1, 2 , 4, 8, ... precision.</summary>
    Fractional,
    /// <summary>Feet and inches format with 1, 2, 4, 8, ... fractional inch precision.</summary>
    FeetInches
  }
}
