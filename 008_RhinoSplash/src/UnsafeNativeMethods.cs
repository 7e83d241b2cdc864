using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// The window calls the splash makes, in managed code so they work where there is no user32
  /// (Mono): a window is enabled unless a dialog of its own disables it; a drag by the caption moves the window
  /// with the pointer; z-order is left to the window manager.
  /// </summary>
  static class UnsafeNativeMethods
  {
    public const int WM_WINDOWPOSCHANGING = 0x46;
    public const int SWP_NOZORDER = 0x4;
    public const uint GW_HWNDPREV = 3;
    public const int WM_NCLBUTTONDOWN = 0xA1;
    public const int HT_CAPTION = 2;

    /// <summary>
    /// Mono disables every other window while any modal dialog runs, the splash's own too; a
    /// window counts as disabled only while a modal dialog of its own thread is open.
    /// </summary>
    public static bool IsWindowEnabled(IntPtr hWnd)
    {
      Control control = Control.FromHandle(hWnd);
      if (control == null)
        return true;
      Form[] forms = Application.OpenForms.Cast<Form>().ToArray();
      return !forms.Any(f => f != null && f != control && f.Modal && f.Visible && f.InvokeRequired == control.InvokeRequired);
    }

    /// <summary>Returns whether the window was disabled before, as user32 does.</summary>
    public static bool EnableWindow(IntPtr hWnd, bool enable)
    {
      Control control = Control.FromHandle(hWnd);
      if (control == null)
        return false;
      bool was_disabled = !control.Enabled;
      if (control.InvokeRequired)
        control.Invoke((Action)(() => control.Enabled = enable));
      else
        control.Enabled = enable;
      return was_disabled;
    }

    public static IntPtr GetWindow(IntPtr hWnd, uint cmd)
    {
      return IntPtr.Zero;
    }

    public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
    {
      return true;
    }

    /// <summary>Takes the mouse from the control of this thread that holds it.</summary>
    public static bool ReleaseCapture()
    {
      Control captured = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).SelectMany(Captured).FirstOrDefault();
      if (captured != null)
        captured.Capture = false;
      return captured != null;
    }

    static IEnumerable<Control> Captured(Control parent)
    {
      return parent.Capture ? new[] { parent } : parent.Controls.Cast<Control>().SelectMany(Captured);
    }

    /// <summary>
    /// A left click on the caption (WM_NCLBUTTONDOWN, HT_CAPTION) moves the window with the pointer
    /// until the button is released, as the system's drag does; other messages are not handled.
    /// </summary>
    public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
    {
      Form form = Control.FromHandle(hWnd) as Form;
      if (form == null || msg != WM_NCLBUTTONDOWN || wParam != HT_CAPTION)
        return IntPtr.Zero;
      Point pointer = Cursor.Position, location = form.Location;
      while ((Control.MouseButtons & MouseButtons.Left) != 0 && !form.IsDisposed)
      {
        form.Location = new Point(location.X + Cursor.Position.X - pointer.X, location.Y + Cursor.Position.Y - pointer.Y);
        Application.DoEvents();
        Thread.Sleep(10);
      }
      return IntPtr.Zero;
    }
  }
}
