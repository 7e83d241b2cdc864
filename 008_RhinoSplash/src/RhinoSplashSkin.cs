/*
 * Rhino skin that routes the host's startup callbacks to SplashController. It shows the splash or
 * its help view, updates the status text as plug-ins load, refreshes the license pane and starts
 * the update check once licensing finishes, and hides the splash. The constructor hooks
 * RhinoApp.Initialized so the controller learns when startup is done, which lets queued commands
 * run. Exceptions in these callbacks go to ShowException, which shows the full details in a
 * message box and then logs them to Analytics.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using SolbeLor;

namespace RhinoSplash
{
  public class RhinoSplashSkin : Rhino.Runtime.Skin
  {
    public RhinoSplashSkin()
    {
      // Subscribed at construction so that RhinoLoadComplete is called once startup ends.
      RhinoApp.Initialized += RhinoApp_Initialized;
    }

    public static void ShowException(Exception ex, string message)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append(Localization.LocalizeString("An error has occured in the splash screen. Please send a screen shot of this error to tech@support.example\r\n\r\n", 23));
      sb.Append(Localization.LocalizeString("Rhino Version: ", 24));
      // Build date and revision are extras; a failure while reading them is swallowed so that the
      // rest of the report is still built.
      try
      {
        sb.Append(RhinoApp.BuildDate)
          .Append(" (")
          .Append(RhinoApp.VersionControlRevision)
          .Append(")");
        sb.Append("\r\n\r\n");
      }
      catch
      {
      }
      if (!string.IsNullOrWhiteSpace(message))
      {
        sb.Append(message).Append("\r\n\r\n");
      }

      sb.Append(ex.GetType().ToString()).Append("\r\n");
      // Only ExternalException and its subtypes carry an error code, so the code and source are
      // added just for those.
      var ee = ex as ExternalException;
      if (ee != null)
      {
        sb.Append("External exception error code: ").Append(ee.ErrorCode).Append("\r\n");
        sb.Append("External exception source: ").Append(ee.Source).Append("\r\n");
      }
      sb.Append(ex.Message).Append("\r\n");
      sb.Append(ex.StackTrace).Append("\r\n");

      // Walks the whole inner-exception chain, outermost first, adding the type, message and stack
      // of each one.
      Exception inner = ex.InnerException;
      while (inner != null)
      {
        sb.Append("\r\nInner Exception\r\n");
        sb.Append(inner.GetType()).Append("\r\n");
        sb.Append(inner.Message).Append("\r\n");
        sb.Append(inner.StackTrace).Append("\r\n");
        inner = inner.InnerException;
      }
      MessageBox.Show(sb.ToString(), Localization.LocalizeString("Rhino Splash Error", 25), MessageBoxButtons.OK, MessageBoxIcon.Error);

      Analytics.LogException(ex, "Splash", SplashData.Instance.RhinoVersion, "SplashException");
    }

    protected override void ShowSplash()
    {
      try
      {
        // ShowView(false) turns auto-hide on; when it opens a new form with ShowDialog, this call
        // returns only after that form closes.
        SplashController.ShowView(false);
        Program.DebugTrace("Skin.ShowSplash()");
      }
      catch (Exception ex)
      {
        ShowException(ex, "Skin.ShowSplash()");
      }
      Program.DebugTrace("Skin.ShowSplash() returning");
    }

    protected override void ShowHelp()
    {
      SplashController.ShowView(true);
    }

    protected override void OnLicenseCheckCompleted()
    {
      SplashController.SetStatusText(Localization.LocalizeString("Rhino is Starting...", 26));
      SplashController.UpdateLicensePane();

      Program.DebugTrace("RhinoSplashSkin.OnLicenseCheckComplete() calling BeginIsUpdateAvailable()");
      // The update check is started only after licensing has completed.
      SplashController.Data.BeginIsUpdateAvailable();
    }

    protected override void HideSplash()
    {
      try
      {
        //return if splash is waiting for input from the user
        if (SplashController.SplashShowingAsHelp)
        {
          return;
        }

        Program.DebugTrace("Skin.HideSplash() called");
        IntPtr parentWindow = RhinoApp.MainWindowHandle();
        // The splash is closed only while Rhino's main window exists and is disabled; if the
        // handle is zero or the window is enabled, nothing happens.
        if (parentWindow != IntPtr.Zero && !UnsafeNativeMethods.IsWindowEnabled(parentWindow))
        {
          SplashController.HideView();
        }
      }
      catch (Exception ex)
      {
        ShowException(ex, "Skin.HideSplash()");
      }
    }

    private string m_load_format_string;
    private string LoadPlugInFormatString()
    {
      // The localized format is cached on first use; an empty result is looked up again on the
      // next call.
      if (string.IsNullOrEmpty(m_load_format_string))
      {
        m_load_format_string = Localization.LocalizeString("Rhino is loading plug-in: {0}", 27);
      }
      return m_load_format_string;
    }

    protected override void OnBeginLoadPlugIn(string description)
    {
      // The plug-in description fills {0}, so "Foo" yields "Rhino is loading plug-in: Foo" when
      // localization returns the English text.
      SplashController.SetStatusText(string.Format(LoadPlugInFormatString(), description));
    }

    protected override void OnEndLoadAtStartPlugIns()
    {
      SplashController.MakeTopmost(Localization.LocalizeString("Preparing Viewports...", 58));
    }

    void RhinoApp_Initialized(object sender, EventArgs e)
    {
      try
      {
        Program.DebugTrace("Skin.RhinoApp_Initialized() called");
        SplashController.RhinoLoadComplete();
      }
      catch (Exception ex)
      {
        ShowException(ex, "Skin.RhinoApp_Initialized()");
      }
    }
  }
}
