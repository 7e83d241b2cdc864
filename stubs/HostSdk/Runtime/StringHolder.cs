// Stand-in of the host's string passed to native code: a native slot into which the native side
// stores a pointer to a UTF-16 string it allocated with malloc.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class StringHolder : IDisposable
  {
    IntPtr m_ptr = Marshal.AllocHGlobal(IntPtr.Size);

    public StringHolder() { Marshal.WriteIntPtr(m_ptr, IntPtr.Zero); }

    public IntPtr NonConstPointer() { return m_ptr; }

    public override string ToString()
    {
      IntPtr text = Marshal.ReadIntPtr(m_ptr);
      return text == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(text);
    }

    public void Dispose()
    {
      if (m_ptr == IntPtr.Zero)
        return;
      IntPtr text = Marshal.ReadIntPtr(m_ptr);
      if (text != IntPtr.Zero)
        Marshal.FreeHGlobal(text);
      Marshal.FreeHGlobal(m_ptr);
      m_ptr = IntPtr.Zero;
    }
  }
}
