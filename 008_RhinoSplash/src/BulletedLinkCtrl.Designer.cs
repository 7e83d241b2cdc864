using System;
using System.Windows.Forms;

namespace RhinoSplash
{
  partial class BulletedLinkCtrl
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BulletedLinkCtrl));
      this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
      this.m_LinkLabel = new System.Windows.Forms.LinkLabel();
      this.SuspendLayout();
      // 
      // m_LinkLabel
      // 
      resources.ApplyResources(this.m_LinkLabel, "m_LinkLabel");
      this.m_LinkLabel.AutoEllipsis = true;
      this.m_LinkLabel.Name = "m_LinkLabel";
      this.m_LinkLabel.TabStop = true;
      // 
      // $this
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.m_LinkLabel);
      resources.ApplyResources(this, "$this");
      this.Name = "BulletedLinkCtrl";
      this.Load += new System.EventHandler(this.BulletedLinkCtrl_Load);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
