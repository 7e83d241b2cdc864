namespace RhinoSplash
{
  partial class Thumbnail
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Thumbnail));
      this.m_label = new System.Windows.Forms.LinkLabel();
      this.m_image_panel = new System.Windows.Forms.Panel();
      this.SuspendLayout();
      // 
      // m_label
      // 
      resources.ApplyResources(this.m_label, "m_label");
      this.m_label.AutoEllipsis = true;
      this.m_label.DisabledLinkColor = System.Drawing.Color.Silver;
      this.m_label.LinkColor = System.Drawing.Color.Black;
      this.m_label.Name = "m_label";
      // 
      // m_image_panel
      // 
      resources.ApplyResources(this.m_image_panel, "m_image_panel");
      this.m_image_panel.Name = "m_image_panel";
      this.m_image_panel.Paint += new System.Windows.Forms.PaintEventHandler(this.m_image_panel_Paint);
      // 
      // Thumbnail
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.m_label);
      this.Controls.Add(this.m_image_panel);
      this.Name = "Thumbnail";
      this.Load += new System.EventHandler(this.Thumbnail_Load);
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.LinkLabel m_label;
    private System.Windows.Forms.Panel m_image_panel;
  }
}
