namespace RhinoSplash
{
  partial class ThumbnailView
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThumbnailView));
      this.SuspendLayout();
      // 
      // ThumbnailView
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Name = "ThumbnailView";
      this.Load += new System.EventHandler(this.ThumbnailView_Load);
      this.Click += new System.EventHandler(this.ThumbnailView_Click);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.ThumbnailPanel_Paint);
      this.MouseLeave += new System.EventHandler(this.ThumbnailPanel_MouseLeave);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ThumbnailPanel_MouseMove);
      this.ResumeLayout(false);
    }
  }
}
