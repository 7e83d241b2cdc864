using System;
using System.Windows.Forms;
using ScriptEditor;

namespace ScriptEditor.Controls
{
  partial class ColumnBar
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnBar));
      this.SuspendLayout();
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Name = "ColumnBar";
      this.Paint += new PaintEventHandler(this.PaintEvent);
      this.MouseMove += new MouseEventHandler(this.MouseMoveEvent);
      this.MouseDown += new MouseEventHandler(this.MouseDownEvent);
      this.MouseUp += new MouseEventHandler(this.MouseUpEvent);
      this.SizeChanged += new EventHandler(this.SizeChangedEvent);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
