// Stand-in of the host's skin base class and host utilities. The host calls a skin's protected
// methods during start-up; the Host* methods are how the host part makes those calls here.
using System;
using System.Diagnostics;

namespace Rhino.Runtime
{
  public abstract class Skin
  {
    protected virtual void ShowSplash() { }
    protected virtual void HideSplash() { }
    protected virtual void ShowHelp() { }
    protected virtual void OnLicenseCheckCompleted() { }
    protected virtual void OnBeginLoadPlugIn(string description) { }
    protected virtual void OnEndLoadAtStartPlugIns() { }

    public void HostShowSplash() { ShowSplash(); }
    public void HostHideSplash() { HideSplash(); }
    public void HostShowHelp() { ShowHelp(); }
    public void HostLicenseCheckCompleted() { OnLicenseCheckCompleted(); }
    public void HostBeginLoadPlugIn(string description) { OnBeginLoadPlugIn(description); }
    public void HostEndLoadAtStartPlugIns() { OnEndLoadAtStartPlugIns(); }
  }

  public static class HostUtils
  {
    /// <summary>Logs the exception; the host's report dialog is not shown.</summary>
    public static void ExceptionReport(Exception ex)
    {
      Trace.WriteLine("ExceptionReport: " + ex);
    }
  }
}
