namespace RhinoSplash
{
  partial class UpdateAvailableControl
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateAvailableControl));
      this.label1 = new System.Windows.Forms.Label();
      this.UpdateAvailableButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // UpdateAvailableButton
      // 
      resources.ApplyResources(this.UpdateAvailableButton, "UpdateAvailableButton");
      this.UpdateAvailableButton.BackColor = System.Drawing.Color.FromArgb(200, 0, 0);
      this.UpdateAvailableButton.FlatAppearance.BorderColor = System.Drawing.Color.DarkRed;
      this.UpdateAvailableButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(200, 0, 0);
      this.UpdateAvailableButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(230, 0, 0);
      this.UpdateAvailableButton.ForeColor = System.Drawing.Color.White;
      this.UpdateAvailableButton.Name = "UpdateAvailableButton";
      this.UpdateAvailableButton.UseVisualStyleBackColor = false;
      this.UpdateAvailableButton.Click += new System.EventHandler(this.UpdateAvailableButtonClick);
      // 
      // UpdateAvailableControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.UpdateAvailableButton);
      this.Controls.Add(this.label1);
      this.Name = "UpdateAvailableControl";
      this.Load += new System.EventHandler(this.UpdateAvailableControl_Load);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.UpdateAvailable_Paint);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button UpdateAvailableButton;
  }
}
