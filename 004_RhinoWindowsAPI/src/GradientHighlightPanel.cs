using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Rhino.WindowsAPI
{
  /// <summary>
  /// This user control is a rectangular panel which paints itself with a subtle
  /// gradient highlight and border while the MouseOver property is set.
  /// The aim of such control is to provide borderless/backgroundless buttons with
  /// subtle behavior when the mouse is hovering onto it.
  /// The child controls are hidden and drawn by the panel itself.
  /// </summary>
  internal class GradientHighlightPanel : UserControl
  {
    #region methods and constructors

    public GradientHighlightPanel()
      : base()
    {
      InitializeComponent();

      // these next lines removes the glitching effect you see on every repaint operation
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

      this.Paint += OnPaint;
    }

    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);
      foreach (Control ctrl in this.Controls)
      {
        // Hidden children neither paint nor take mouse input. OnPaint draws them instead, so hover
        // must be set through MouseOver.
        ctrl.Visible = false;
      }
    }
    #endregion

    #region Properties

    public bool MouseOver
    {
      get { return m_mouseOver; }
      set
      {
        // Repaint only on a real change.
        if (value == m_mouseOver)
          return;

        m_mouseOver = value;

        this.Invalidate();
      }
    }
    #endregion

    private bool m_mouseOver;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Manually paint some graphics on the background.
    /// This is a casting party. We cast all controls into the appropriate type,
    /// and call the correct paint method for each.
    /// </summary>
    private void OnPaint(object sender, PaintEventArgs e)
    {
      if (m_mouseOver)
      {
        // paint a linear gradient from top to bottom
        using (LinearGradientBrush lingrad = new LinearGradientBrush(this.ClientRectangle.Location,
                                            new Point(0, this.ClientRectangle.Height),
                                            Color.FromArgb(252, 253, 255),
                                            Color.FromArgb(237, 245, 255)))
          e.Graphics.FillRectangle(lingrad, this.ClientRectangle);
      }
      else
      {
        e.Graphics.FillRectangle(Brushes.White, this.ClientRectangle);
      }

       //loop through the controls in the panel and draw to produce the visual design
      foreach (Control ctrl in this.Controls)
      {
        // Only Label and PictureBox children are drawn. Any other child type stays invisible.
        Label lbl = ctrl as Label;
        if (lbl != null)
        {
          Rectangle r = lbl.ClientRectangle;
          // ClientRectangle starts at 0,0. Moving it to the label's Location puts the text where
          // the label would sit in the panel.
          r.Location = lbl.Location;
          using (SolidBrush brush = new SolidBrush(lbl.ForeColor))
            e.Graphics.DrawString(lbl.Text, lbl.Font, brush, r);
          continue;
        }

        // show actual image on top of everything if any...
        PictureBox pict = ctrl as PictureBox;
        if (pict != null)
        {
          if (pict.Image != null)
            e.Graphics.DrawImage(pict.Image, pict.Location);
          else
          {
            // draw icon placeholder box
            Rectangle r = pict.ClientRectangle;
            r.Location = pict.Location;
            // Shrinks by one pixel on each side, because DrawRectangle reaches one pixel past
            // Width and Height.
            r.Inflate(-1, -1);
            using (SolidBrush brush = new SolidBrush(Color.WhiteSmoke))
              e.Graphics.FillRectangle(brush, r);
            using (Pen pen = new Pen(Color.LightGray, 1))
              e.Graphics.DrawRectangle(pen, r);
          }
          continue;
        }
      }

      // highlight border
      if (m_mouseOver)
      {
        // The border is drawn after the children so it sits on top of them.
        Rectangle r = this.ClientRectangle;
        r.Inflate(-1, -1);
        using (Pen pen = new Pen(Color.FromArgb(185, 215, 252), 1))
          e.Graphics.DrawRectangle(pen, r);
      }

    }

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
      this.SuspendLayout();
      // 
      // GradientHighlightPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "GradientHighlightPanel";
      this.Size = new System.Drawing.Size(339, 137);
      this.ResumeLayout(false);

    }
  }
}
