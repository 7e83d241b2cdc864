/*
 * Shows an update notice panel whose button raises UpdateAvailable. SlideIn, marshalled to the UI
 * thread when needed, takes the current location as the target, moves the control one width to the
 * right, shows it and starts a timer. After a first wait of 500 ms, each 20 ms tick closes most of
 * the remaining gap until the control rests at the target. Painting fills the control with
 * UiColors.UpdatesAvailableBackground and outlines it with UiColors.Border. The rounded-path
 * helpers build outlines that the other DrawBackground overload and DrawRoundyUpperExtension use.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Rhino.UI;

namespace RhinoSplash
{
  partial class UpdateAvailableControl : UserControl
  {
    public event System.Action UpdateAvailable;
    readonly Timer m_slide_timer = new Timer();
    Point DestinationLocation = new Point(0, 0);

    public UpdateAvailableControl()
    {
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      InitializeComponent();

      m_slide_timer.Interval = 500;
      m_slide_timer.Tick += m_slide_timer_Tick;
    }

    void m_slide_timer_Tick(object sender, EventArgs e)
    {
      Program.DebugTrace("m_slide_timer_Tick starting");
      // Only the first tick waits the 500 ms set in the constructor; every later tick follows 20
      // ms after the last.
      m_slide_timer.Interval = 20;
      var pt = Location;
      if (pt.X > DestinationLocation.X)
      {
        // Moves to two thirds of the gap minus one pixel: with target 0 and X 300, the control
        // steps to 199, then 131, then 86; Math.Max stops it from overshooting the target.
        Location = new Point(Math.Max(DestinationLocation.X, DestinationLocation.X + 2 * (Location.X - DestinationLocation.X) / 3 - 1), Location.Y);
        Invalidate();
      }
      else
      {
        m_slide_timer.Stop();
      }
      Program.DebugTrace("m_slide_timer_Tick ending");
    }

    public void SlideIn()
    {
      Program.DebugTrace("View.UpdateAvailable.SlideIn() called");
      if (InvokeRequired)
      {
        Program.DebugTrace("View.UpdateAvailable.SlideIn() invoking self");
        Invoke((Action) SlideIn);
        return;
      }

      // The control's location at call time becomes its resting place, so it must already be
      // positioned there before SlideIn.
      DestinationLocation = Location;

      Location = new Point(Location.X + Width, Location.Y);
      Visible = true;
      m_slide_timer.Start();
      Program.DebugTrace("View.UpdateAvailable.SlideIn() returning");
    }

    private void UpdateAvailable_Paint(object sender, PaintEventArgs e)
    {
      var gfx = e.Graphics;
      gfx.SmoothingMode = SmoothingMode.HighQuality;
      // draw the background of the control in the right color
      Pen color = Pens.Gray;
      // Passes the control's full Size; the PointF overload it calls does not use the radius.
      DrawBackground(gfx, color, new PointF(0, 0), Size, 6);
    }

    public void DrawBackground(Graphics g, Pen p, RectangleF rect, float radius)
    {
      DrawRoundedRectangle(g, p, rect.X, rect.Y, rect.Width, rect.Height, radius);
    }

    public void DrawBackground(Graphics g, Pen p, PointF location, SizeF size, float radius)
    {
      using (SolidBrush brush = new SolidBrush(UiColors.UpdatesAvailableBackground))
        g.FillRectangle(brush, location.X, location.Y, size.Width, size.Height);
      // The outline is one pixel smaller each way so its right and bottom edges fall inside the
      // control.
      using (Pen pen = new Pen(UiColors.Border))
        g.DrawRectangle(pen, location.X, location.Y, size.Width - 1, size.Height - 1);
    }

    public static GraphicsPath GetRoundedRectangle(float x, float y, float width, float height, float radius)
    {
      GraphicsPath gp = new GraphicsPath();
      // The radius is raised to at least 0.1 so every arc's bounding box keeps a nonzero size.
      if (radius < 0.1f)
        radius = 0.1f;
      // Traces clockwise from the top edge, with corner arcs at 270, 0, 90 and 180 degrees for the
      // top-right, bottom-right, bottom-left and top-left corners.
      gp.AddLine(x + radius, y, x + width - (radius*2), y);
      gp.AddArc(x + width - (radius*2), y, radius*2, radius*2, 270, 90);
      gp.AddLine(x + width, y + radius, x + width, y + height - (radius*2));
      gp.AddArc(x + width - (radius*2), y + height - (radius*2), radius*2, radius*2, 0, 90);
      gp.AddLine(x + width - (radius*2), y + height, x + radius, y + height);
      gp.AddArc(x, y + height - (radius*2), radius*2, radius*2, 90, 90);
      gp.AddLine(x, y + height - (radius*2), x, y + radius);
      gp.AddArc(x, y, radius*2, radius*2, 180, 90);
      gp.CloseFigure();
      return gp;
    }

    public void DrawRoundedRectangle(Graphics g, Pen p, float x, float y, float width, float height, float radius)
    {
      // Builds a temporary path, strokes it, and disposes it before returning.
      GraphicsPath gp = GetRoundedRectangle(x, y, width, height, radius);
      g.DrawPath(p, gp);
      gp.Dispose();
    }

    public void DrawRoundyUpperExtension(Graphics g, Pen p, Brush b, float x, float y, float width, float height, float radius)
    {
      // Builds a tab shape whose top corners flare outward and bottom corners round inward,
      // strokes it with the pen, then fills it with a pale yellow vertical gradient.
      var r2 = radius*2;
      var ty = y;
      var by = y + height - 1;
      var lx = x + radius;
      var rx = x + width - radius;
      GraphicsPath gp = new GraphicsPath();
      gp.AddArc(lx - r2, ty, r2, r2, 270, 90);
      gp.AddLine(lx, ty + radius, lx, by - r2);
      gp.AddArc(lx, by - r2, r2, r2, 180, -90);
      gp.AddLine(lx + radius, by, rx - radius, by);
      gp.AddArc(rx - r2, by - r2, r2, r2, 90, -90);
      gp.AddLine(rx, by - r2, rx, ty + radius);
      gp.AddArc(rx, ty, r2, r2, 180, 90);
      g.DrawPath(p, gp);
      gp.CloseFigure();
      var lgb = new LinearGradientBrush(new PointF(x, y), new PointF(x, y + height), Color.FromArgb(255, 253, 235), Color.FromArgb(255, 238, 185));
      g.FillPath(lgb, gp);
      gp.Dispose();
    }

    private void UpdateAvailableButtonClick(object sender, EventArgs e)
    {
      // The event is raised only when a handler is attached.
      if (UpdateAvailable != null)
        UpdateAvailable();
    }

    void UpdateAvailableControl_Load(object sender, EventArgs e)
    {
      Localization.LocalizeForm(this);
      // Pins the button 10 pixels from the right and bottom edges once localization has run.
      UpdateAvailableButton.Left = Width - UpdateAvailableButton.Width - 10;
      UpdateAvailableButton.Top = Height - UpdateAvailableButton.Height - 10;
    }
  }
}
