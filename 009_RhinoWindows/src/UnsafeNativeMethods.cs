/*
 * Declares P/Invoke entry points into the native library "rdk" for a sub-node control and a
 * background colour. Each function after Create takes the IntPtr control pointer, which managed
 * code treats as opaque.
 */
using System;
using System.Runtime.InteropServices;

namespace RhinoWindows
{
  /// <summary>The host's native render-kit functions (library "rdk"; stand-in in stubs/rdk).</summary>
  internal static class UnsafeNativeMethods
  {
    /// <summary>
    /// The runtime resolves this name by the platform's library naming, such as rdk.dll on Windows.
    /// </summary>
    const string Lib = "rdk";

    /// <summary>
    /// The returned pointer is plain IntPtr, not a SafeHandle. Nothing frees it unless
    /// CRhRdkSubNodeCtrl_Delete is called with it.
    /// </summary>
    [DllImport(Lib)] internal static extern IntPtr CRhRdkSubNodeCtrl_Create(IntPtr hWnd);
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_Delete(IntPtr pCtrl);
    /// <summary>
    /// CharSet.Unicode marshals the name as a UTF-16 string. It is the only declaration here that
    /// takes a string.
    /// </summary>
    [DllImport(Lib, CharSet = CharSet.Unicode)] internal static extern void CRhRdkSubNodeCtrl_SetChildSlotName(IntPtr pCtrl, string name);
    /// <summary>
    /// The result goes into a native string holder that the caller creates and passes in, rather
    /// than coming back as a return value.
    /// </summary>
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_ChildSlotName(IntPtr pCtrl, IntPtr pStringHolder);
    /// <summary>
    /// Without MarshalAs, bool crosses as a 4-byte Win32 BOOL, both as parameter and as return
    /// value.
    /// </summary>
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetCheckEnabled(IntPtr pCtrl, bool enabled);
    [DllImport(Lib)] internal static extern bool CRhRdkSubNodeCtrl_CheckEnabled(IntPtr pCtrl);
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_ShowCheck(IntPtr pCtrl, bool show);
    /// <summary>
    /// The check state is an int, not a bool.
    /// </summary>
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetCheck(IntPtr pCtrl, int check);
    [DllImport(Lib)] internal static extern int CRhRdkSubNodeCtrl_GetCheck(IntPtr pCtrl);
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_ShowAmount(IntPtr pCtrl, bool show);
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetAmount(IntPtr pCtrl, double amount);
    [DllImport(Lib)] internal static extern double CRhRdkSubNodeCtrl_GetAmount(IntPtr pCtrl);
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetAmountVaries(IntPtr pCtrl, bool varies);
    [DllImport(Lib)] internal static extern bool CRhRdkSubNodeCtrl_AmountVaries(IntPtr pCtrl);
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetAmountEnabled(IntPtr pCtrl, bool enabled);
    [DllImport(Lib)] internal static extern bool CRhRdkSubNodeCtrl_AmountEnabled(IntPtr pCtrl);
    /// <summary>
    /// hFont is a native font handle. Its lifetime is managed outside these declarations.
    /// </summary>
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetControlFont(IntPtr pCtrl, IntPtr hFont);
    [DllImport(Lib)] internal static extern IntPtr CRhRdkSubNodeCtrl_GetControlFont(IntPtr pCtrl);
    /// <summary>
    /// The colour comes back as a packed int. SetBackgroundColor takes the same kind of int, named
    /// argb.
    /// </summary>
    [DllImport(Lib)] internal static extern int Rdk_ContentUiBackgroundColor();
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetBackgroundColor(IntPtr pCtrl, int argb);
    [DllImport(Lib)] internal static extern IntPtr CRhRdkSubNodeCtrl_GetBackgroundBrush(IntPtr pCtrl);
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_OnSizeChanged(IntPtr pCtrl, int width, int height);
    /// <summary>
    /// Guid is a 16-byte value type, returned and passed by value.
    /// </summary>
    [DllImport(Lib)] internal static extern Guid CRhRdkSubNodeCtrl_ParentInstanceId(IntPtr pCtrl);
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetParentInstanceId(IntPtr pCtrl, Guid id);
    /// <summary>
    /// The array is marshalled as a pointer to its first Guid, so count must not exceed ids.Length.
    /// </summary>
    [DllImport(Lib)] internal static extern void CRhRdkSubNodeCtrl_SetParentInstanceIdList(IntPtr pCtrl, int count, Guid[] ids);
    [DllImport(Lib)] internal static extern bool CRhRdkSubNodeCtrl_Varies(IntPtr pCtrl);
  }
}
