using System;
using System.Linq;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// The window calls the splash makes, in managed code so they work where there is no user32
  /// (Mono): a window is enabled unless a dialog of its own disables it; z-order and the caption drag are left to the
  /// window manager.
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

    public static bool ReleaseCapture()
    {
      return true;
    }

    public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
    {
      return IntPtr.Zero;
    }
  }
}
