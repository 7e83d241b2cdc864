/*
 * Mirrors the Win32 WINDOWPOS structure in sequential layout so that window-position message data
 * can be marshalled into it.
 */
using System;
using System.Runtime.InteropServices;

namespace RhinoSplash
{
  [StructLayout(LayoutKind.Sequential)]
  struct WINDOWPOS
  {
    public IntPtr hwnd;
    public IntPtr hwndInsertAfter;
    public int x;
    public int y;
    public int cx;
    public int cy;
    public int flags;
  }
}
