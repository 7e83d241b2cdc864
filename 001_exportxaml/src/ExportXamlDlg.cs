/*
 * Presents the XAML export options as a modal Windows Forms dialog and keeps its controls
 * consistent with each other. The constructor builds the controls and then loads the caller's
 * values into them. The CheckedChanged handlers keep the scrollbar and animation options mutually
 * exclusive, enable the axis choices only with animation, and enable the origin option while
 * either is checked. The choices stay readable through the public control fields after the dialog
 * closes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Rhino;

namespace export_xaml
{
  //===========================================================
  //
  // ExportXamlDlg
  //
  //===========================================================

  public class ExportXamlDlg : Form
  {
    public int m_AddRotation;

    private System.ComponentModel.IContainer components;
    Button OK;
    Button Cancel;
    public CheckBox UseRenderMeshes;
    public CheckBox AddRotationScrollbars;
    public RadioButton XAxis;
    public RadioButton YAxis;
    public RadioButton ZAxis;
    public CheckBox AddRotationAnimation;
    public CheckBox UseOriginForRotationCenter;
    public CheckBox DontShowDialog;
 
    public ExportXamlDlg(ref bool bUseRenderMeshes,
                         ref int AddRotation,
                         ref int RotationAxis,
                         ref bool UseOrigin,
                         ref bool bDontShowDialog)
    {
      // This must run first because it creates the controls set below and attaches the two
      // CheckedChanged handlers, so checking a box below also runs its handler.
      InitializeComponent();

      this.UseRenderMeshes.Checked = bUseRenderMeshes;

      // Axis codes 0, 1 and 2 select X, Y and Z; any other value leaves all three unchecked.
      switch (RotationAxis)
      {
        case 0: XAxis.Checked = true; break;
        case 1: YAxis.Checked = true; break;
        case 2: ZAxis.Checked = true; break;
      }

      XAxis.Enabled = false;
      YAxis.Enabled = false;
      ZAxis.Enabled = false;

      UseOriginForRotationCenter.Checked = UseOrigin;
      UseOriginForRotationCenter.Enabled = false;

      DontShowDialog.Checked = bDontShowDialog;

      // AddRotation 1 selects scrollbars and 2 selects animation; any other value leaves both
      // unchecked and the dependent controls disabled.
      if(1 == AddRotation)
      {
        AddRotationScrollbars.Checked = true;
        UseOriginForRotationCenter.Enabled = true;
      }
      else if (2 == AddRotation)
      {
        UseOriginForRotationCenter.Enabled = true;

        AddRotationAnimation.Checked = true;
        XAxis.Enabled = true;
        YAxis.Enabled = true;
        ZAxis.Enabled = true;
      }
    }

    private void Check_AddRotationAnimation(object sender, EventArgs e)
    {
      if(AddRotationAnimation.Checked)
      {
        UseOriginForRotationCenter.Enabled = true;

        // Clearing scrollbars fires Check_AddRotationScrollbars, which sees animation checked and
        // leaves the origin option enabled.
        AddRotationScrollbars.Checked = false;

        XAxis.Enabled = true;
        YAxis.Enabled = true;
        ZAxis.Enabled = true;
      }
      else
      {
        XAxis.Enabled = false;
        YAxis.Enabled = false;
        ZAxis.Enabled = false;

        // The origin option stays enabled while scrollbars are still checked.
        if (!this.AddRotationScrollbars.Checked)
        {
          UseOriginForRotationCenter.Enabled = false;
        }
      }
    }

    private void Check_AddRotationScrollbars(object sender, EventArgs e)
    {
      if (AddRotationScrollbars.Checked)
      {
        UseOriginForRotationCenter.Enabled = true;

        AddRotationAnimation.Checked = false;
      }
      else if (!AddRotationAnimation.Checked)
      {
        UseOriginForRotationCenter.Enabled = false;
      }
    }

    private void ExportXamlDlg_Load(object sender, EventArgs e)
    {
      Rhino.UI.Localization.LocalizeForm(this);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportXamlDlg));
      this.OK = new System.Windows.Forms.Button();
      this.Cancel = new System.Windows.Forms.Button();
      this.AddRotationScrollbars = new System.Windows.Forms.CheckBox();
      this.AddRotationAnimation = new System.Windows.Forms.CheckBox();
      this.XAxis = new System.Windows.Forms.RadioButton();
      this.YAxis = new System.Windows.Forms.RadioButton();
      this.ZAxis = new System.Windows.Forms.RadioButton();
      this.UseRenderMeshes = new System.Windows.Forms.CheckBox();
      this.UseOriginForRotationCenter = new System.Windows.Forms.CheckBox();
      this.DontShowDialog = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // OK
      // 
      resources.ApplyResources(this.OK, "OK");
      this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.OK.Name = "OK";
      this.OK.UseVisualStyleBackColor = true;
      // 
      // Cancel
      // 
      resources.ApplyResources(this.Cancel, "Cancel");
      this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Cancel.Name = "Cancel";
      this.Cancel.UseVisualStyleBackColor = true;
      // 
      // AddRotationScrollbars
      // 
      resources.ApplyResources(this.AddRotationScrollbars, "AddRotationScrollbars");
      this.AddRotationScrollbars.Name = "AddRotationScrollbars";
      this.AddRotationScrollbars.UseVisualStyleBackColor = true;
      this.AddRotationScrollbars.CheckedChanged += new System.EventHandler(this.Check_AddRotationScrollbars);
      // 
      // AddRotationAnimation
      // 
      resources.ApplyResources(this.AddRotationAnimation, "AddRotationAnimation");
      this.AddRotationAnimation.Name = "AddRotationAnimation";
      this.AddRotationAnimation.UseVisualStyleBackColor = true;
      this.AddRotationAnimation.CheckedChanged += new System.EventHandler(this.Check_AddRotationAnimation);
      // 
      // XAxis
      // 
      resources.ApplyResources(this.XAxis, "XAxis");
      this.XAxis.Name = "XAxis";
      this.XAxis.TabStop = true;
      this.XAxis.UseVisualStyleBackColor = true;
      // 
      // YAxis
      // 
      resources.ApplyResources(this.YAxis, "YAxis");
      this.YAxis.Name = "YAxis";
      this.YAxis.TabStop = true;
      this.YAxis.UseVisualStyleBackColor = true;
      // 
      // ZAxis
      // 
      resources.ApplyResources(this.ZAxis, "ZAxis");
      this.ZAxis.Name = "ZAxis";
      this.ZAxis.TabStop = true;
      this.ZAxis.UseVisualStyleBackColor = true;
      // 
      // UseRenderMeshes
      // 
      resources.ApplyResources(this.UseRenderMeshes, "UseRenderMeshes");
      this.UseRenderMeshes.Name = "UseRenderMeshes";
      this.UseRenderMeshes.UseVisualStyleBackColor = true;
      // 
      // UseOriginForRotationCenter
      // 
      resources.ApplyResources(this.UseOriginForRotationCenter, "UseOriginForRotationCenter");
      this.UseOriginForRotationCenter.Name = "UseOriginForRotationCenter";
      this.UseOriginForRotationCenter.UseVisualStyleBackColor = true;
      // 
      // DontShowDialog
      // 
      resources.ApplyResources(this.DontShowDialog, "DontShowDialog");
      this.DontShowDialog.Name = "DontShowDialog";
      this.DontShowDialog.UseVisualStyleBackColor = true;
      // 
      // ExportXamlDlg
      // 
      this.AcceptButton = this.OK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.Cancel;
      this.Controls.Add(this.DontShowDialog);
      this.Controls.Add(this.UseOriginForRotationCenter);
      this.Controls.Add(this.ZAxis);
      this.Controls.Add(this.YAxis);
      this.Controls.Add(this.XAxis);
      this.Controls.Add(this.AddRotationAnimation);
      this.Controls.Add(this.AddRotationScrollbars);
      this.Controls.Add(this.UseRenderMeshes);
      this.Controls.Add(this.Cancel);
      this.Controls.Add(this.OK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "ExportXamlDlg";
      this.Load += new System.EventHandler(this.ExportXamlDlg_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
