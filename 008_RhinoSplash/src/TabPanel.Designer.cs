using System;
using System.Windows.Forms;
using System.Drawing;

namespace RhinoSplash
{
  partial class TabPanel
  {
    #region Component Designer generated code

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

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabPanel));
      this.NewTab = new System.Windows.Forms.Label();
      this.RecentTab = new System.Windows.Forms.Label();
      this.OpenTab = new System.Windows.Forms.Label();
      this.LicenseTab = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // NewTab
      // 
      resources.ApplyResources(this.NewTab, "NewTab");
      this.NewTab.BackColor = System.Drawing.Color.WhiteSmoke;
      this.NewTab.Name = "NewTab";
      this.NewTab.Click += new System.EventHandler(this.TabClick);
      this.NewTab.MouseEnter += new System.EventHandler(this.TabMouseOver);
      this.NewTab.MouseLeave += new System.EventHandler(this.TabMouseLeave);
      // 
      // RecentTab
      // 
      resources.ApplyResources(this.RecentTab, "RecentTab");
      this.RecentTab.BackColor = System.Drawing.Color.White;
      this.RecentTab.Name = "RecentTab";
      this.RecentTab.Click += new System.EventHandler(this.TabClick);
      this.RecentTab.MouseEnter += new System.EventHandler(this.TabMouseOver);
      this.RecentTab.MouseLeave += new System.EventHandler(this.TabMouseLeave);
      // 
      // OpenTab
      // 
      resources.ApplyResources(this.OpenTab, "OpenTab");
      this.OpenTab.BackColor = System.Drawing.Color.WhiteSmoke;
      this.OpenTab.Name = "OpenTab";
      this.OpenTab.Click += new System.EventHandler(this.m_OpenButton_Click);
      this.OpenTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OpenButtonMouseDown);
      this.OpenTab.MouseEnter += new System.EventHandler(this.TabMouseOver);
      this.OpenTab.MouseLeave += new System.EventHandler(this.TabMouseLeave);
      this.OpenTab.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OpenButtonMouseUp);
      // 
      // LicenseTab
      // 
      resources.ApplyResources(this.LicenseTab, "LicenseTab");
      this.LicenseTab.BackColor = System.Drawing.Color.WhiteSmoke;
      this.LicenseTab.Name = "LicenseTab";
      this.LicenseTab.Click += new System.EventHandler(this.TabClick);
      this.LicenseTab.MouseEnter += new System.EventHandler(this.TabMouseOver);
      this.LicenseTab.MouseLeave += new System.EventHandler(this.TabMouseLeave);
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.Controls.Add(this.LicenseTab);
      this.Controls.Add(this.OpenTab);
      this.Controls.Add(this.RecentTab);
      this.Controls.Add(this.NewTab);
      this.Name = "TabPanel";
      this.Load += new System.EventHandler(this.TabPanel_Load);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.TabPanel_Paint);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
