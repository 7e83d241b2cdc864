// Replacement of the Windows API Code Pack's common file dialogs (not served on NuGet, Windows COM
// only): the members 004 calls, doing the work over WinForms' OpenFileDialog and SaveFileDialog.
// WinForms' dialogs cannot host custom controls: the controls keep their values and raise their
// events, and SelectionChanged is raised when the user confirms a file with the chosen filter.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
  public enum CommonFileDialogResult { None, Ok, Cancel }

  public class CommonFileDialogFilter
  {
    /// <param name="extensionList">"*.3dm;*.3dx" or "3dm,3dx"</param>
    public CommonFileDialogFilter(string displayName, string extensionList)
    {
      DisplayName = displayName;
      ShowExtensions = true;
      Extensions = new Collection<string>();
      foreach (string extension in extensionList.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
        Extensions.Add(extension.Trim().TrimStart('*').TrimStart('.'));
    }

    public string DisplayName { get; set; }
    public bool ShowExtensions { get; set; }
    /// <summary>The extensions without "*.".</summary>
    public Collection<string> Extensions { get; private set; }

    /// <summary>The WinForms filter: "Name (*.a;*.b)|*.a;*.b".</summary>
    internal string ToFilter()
    {
      string patterns = string.Join(";", Extensions.Select(e => "*." + e));
      return (ShowExtensions ? DisplayName + " (" + patterns + ")" : DisplayName) + "|" + patterns;
    }
  }

  public abstract class CommonFileDialog
  {
    readonly FileDialog m_dialog;

    protected CommonFileDialog(FileDialog dialog)
    {
      m_dialog = dialog;
      Filters = new Collection<CommonFileDialogFilter>();
      Controls = new Collection<CommonFileDialogControl>();
      // In the Code Pack, SelectionChanged fires while the user moves between entries; here it
      // fires once, from FileOk, when FileName and FilterIndex already hold the confirmed choice.
      m_dialog.FileOk += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    protected FileDialog Dialog { get { return m_dialog; } }

    public Collection<CommonFileDialogFilter> Filters { get; private set; }
    public Collection<CommonFileDialogControl> Controls { get; private set; }
    public event EventHandler SelectionChanged;

    public string Title { get { return m_dialog.Title; } set { m_dialog.Title = value; } }
    public string InitialDirectory { get { return m_dialog.InitialDirectory; } set { m_dialog.InitialDirectory = value; } }
    public string DefaultFileName { get; set; }
    public string FileName { get { return m_dialog.FileName; } }
    /// <summary>1-based index of the chosen filter.</summary>
    public int SelectedFileTypeIndex { get { return m_dialog.FilterIndex; } }
    /// <summary>1-based index of the filter shown first.</summary>
    public int InitialFileOpenFilterIndex { set { m_dialog.FilterIndex = value; } }
    /// <summary>Added to a typed name that has no extension.</summary>
    public string InitialDefaultExtension
    {
      set
      {
        m_dialog.DefaultExt = value;
        m_dialog.AddExtension = !string.IsNullOrEmpty(value);
      }
    }

    public CommonFileDialogResult ShowDialog()
    {
      return Show(null);
    }

    public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
    {
      return Show(ownerWindowHandle == IntPtr.Zero ? null : new Owner(ownerWindowHandle));
    }

    public CommonFileDialogResult ShowDialog(System.Windows.Window window)
    {
      return ShowDialog(new System.Windows.Interop.WindowInteropHelper(window).Handle);
    }

    CommonFileDialogResult Show(IWin32Window owner)
    {
      m_dialog.Filter = string.Join("|", Filters.Select(f => f.ToFilter()));
      if (!string.IsNullOrEmpty(DefaultFileName))
        m_dialog.FileName = DefaultFileName;
      DialogResult rc = owner == null ? m_dialog.ShowDialog() : m_dialog.ShowDialog(owner);
      return rc == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
    }

    class Owner : IWin32Window
    {
      public Owner(IntPtr handle) { Handle = handle; }
      public IntPtr Handle { get; private set; }
    }
  }

  public class CommonOpenFileDialog : CommonFileDialog
  {
    public CommonOpenFileDialog() : base(new OpenFileDialog())
    {
    }
  }

  public class CommonSaveFileDialog : CommonFileDialog
  {
    public CommonSaveFileDialog() : base(new SaveFileDialog())
    {
    }

    public bool OverwritePrompt
    {
      get { return ((SaveFileDialog)Dialog).OverwritePrompt; }
      set { ((SaveFileDialog)Dialog).OverwritePrompt = value; }
    }

    public bool EnsurePathExists
    {
      get { return Dialog.CheckPathExists; }
      set { Dialog.CheckPathExists = value; }
    }
  }
}

namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
  public abstract class CommonFileDialogControl
  {
    protected CommonFileDialogControl(string name, string text)
    {
      Name = name;
      Text = text;
      Visible = true;
      Enabled = true;
    }

    public string Name { get; private set; }
    public string Text { get; set; }
    public bool Visible { get; set; }
    public bool Enabled { get; set; }
  }

  public class CommonFileDialogButton : CommonFileDialogControl
  {
    public CommonFileDialogButton(string name, string text) : base(name, text)
    {
    }

#pragma warning disable 67 // the WinForms dialogs show no custom button to click
    public event EventHandler Click;
#pragma warning restore 67
  }

  public class CommonFileDialogCheckBox : CommonFileDialogControl
  {
    bool m_checked;

    public CommonFileDialogCheckBox(string name, string text, bool isChecked) : base(name, text)
    {
      m_checked = isChecked;
    }

    public event EventHandler CheckedChanged;

    public bool IsChecked
    {
      get { return m_checked; }
      set
      {
        if (m_checked == value)
          return;
        // The controls are never on screen, so this fires only when code sets IsChecked to a new
        // value; in the Code Pack it also fires when the user clicks the box.
        m_checked = value;
        CheckedChanged?.Invoke(this, EventArgs.Empty);
      }
    }
  }

  public class CommonFileDialogGroupBox : CommonFileDialogControl
  {
    public CommonFileDialogGroupBox() : base(string.Empty, string.Empty)
    {
      Items = new Collection<CommonFileDialogControl>();
    }

    public Collection<CommonFileDialogControl> Items { get; private set; }
  }
}
