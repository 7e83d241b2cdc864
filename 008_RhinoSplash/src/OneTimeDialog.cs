/*
 * Form that records in a per-user registry value whether it has been shown, so callers can check
 * HasBeenShown and display it only once. The value name is the runtime type name plus " Shown", so
 * each derived form keeps its own flag, and OnShown sets that flag before the base class raises
 * the Shown event.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RhinoSplash
{
  class OneTimeDialog : Form
  {
    private System.ComponentModel.IContainer components;

    public bool HasBeenShown
    {
      get
      {
        string key = this.GetType().ToString();
        using (RegistryKey reg = Registry.CurrentUser.OpenSubKey("Software\\McNeel\\Rhinoceros\\5.0\\Global Options\\Privacy"))
        {
          if( null==reg ) return false;
          string s = reg.GetValue(key + " Shown") as string;
          // Any non-empty string counts as shown, and a missing key or a missing value means not
          // shown.
          if (string.IsNullOrEmpty(s)) return false;
          return true;
        }
      }
      set
      {
        string key = this.GetType().ToString();
        using (RegistryKey reg = Registry.CurrentUser.CreateSubKey("Software\\McNeel\\Rhinoceros\\5.0\\Global Options\\Privacy"))
        {
          if (null == reg) return;
          if (value)
            reg.SetValue(key + " Shown", "yes");
          else
            reg.DeleteValue(key + " Shown", false);
        }
      }
    }

    public OneTimeDialog()
    {
      InitializeComponent();
    }

    protected override void OnShown(EventArgs e)
    {
      HasBeenShown = true;
      base.OnShown(e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(284, 262);
      this.Name = "OneTimeDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "OneTimeDialog";
      this.ResumeLayout(false);
    }
  }
}
