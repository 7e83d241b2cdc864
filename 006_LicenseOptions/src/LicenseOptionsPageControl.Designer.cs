namespace LicenseOptions
{
  partial class LicenseOptionsPageControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseOptionsPageControl));
      this.m_btn_checkout = new System.Windows.Forms.Button();
      this.m_btn_checkin = new System.Windows.Forms.Button();
      this.m_btn_convert = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.m_licenseListBox = new LicenseListBox();
      this.SuspendLayout();
      // 
      // m_btn_checkout
      // 
      resources.ApplyResources(this.m_btn_checkout, "m_btn_checkout");
      this.m_btn_checkout.Name = "m_btn_checkout";
      this.m_btn_checkout.UseVisualStyleBackColor = true;
      this.m_btn_checkout.Click += new System.EventHandler(this.OnClickCheckout);
      // 
      // m_btn_checkin
      // 
      resources.ApplyResources(this.m_btn_checkin, "m_btn_checkin");
      this.m_btn_checkin.Name = "m_btn_checkin";
      this.m_btn_checkin.UseVisualStyleBackColor = true;
      this.m_btn_checkin.Click += new System.EventHandler(this.OnClickCheckin);
      // 
      // m_btn_convert
      // 
      resources.ApplyResources(this.m_btn_convert, "m_btn_convert");
      this.m_btn_convert.Name = "m_btn_convert";
      this.m_btn_convert.UseVisualStyleBackColor = true;
      this.m_btn_convert.Click += new System.EventHandler(this.OnClickConvert);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_licenseListBox
      // 
      resources.ApplyResources(this.m_licenseListBox, "m_licenseListBox");
      this.m_licenseListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.m_licenseListBox.FormattingEnabled = true;
      this.m_licenseListBox.Items.AddRange(new object[] {
            resources.GetString("m_licenseListBox.Items"),
            resources.GetString("m_licenseListBox.Items1"),
            resources.GetString("m_licenseListBox.Items2"),
            resources.GetString("m_licenseListBox.Items3"),
            resources.GetString("m_licenseListBox.Items4"),
            resources.GetString("m_licenseListBox.Items5"),
            resources.GetString("m_licenseListBox.Items6"),
            resources.GetString("m_licenseListBox.Items7"),
            resources.GetString("m_licenseListBox.Items8"),
            resources.GetString("m_licenseListBox.Items9")});
      this.m_licenseListBox.Name = "m_licenseListBox";
      this.m_licenseListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      // 
      // LicenseOptionsPageControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.m_btn_convert);
      this.Controls.Add(this.m_licenseListBox);
      this.Controls.Add(this.m_btn_checkin);
      this.Controls.Add(this.m_btn_checkout);
      this.Name = "LicenseOptionsPageControl";
      this.Load += new System.EventHandler(this.LicenseOptionsPageControl_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private LicenseListBox m_licenseListBox;
    private System.Windows.Forms.Button m_btn_checkout;
    private System.Windows.Forms.Button m_btn_checkin;
    private System.Windows.Forms.Button m_btn_convert;
    private System.Windows.Forms.Label label1;



  }
}
