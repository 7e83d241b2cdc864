/*
 * Static coordinator for the single splash form, shared by the skin callbacks and the form's own
 * UI. It keeps the current form, whether Rhino has finished starting, and whether a child dialog
 * is open. Calls that touch a form with a live handle go through Invoke on the form's thread. A
 * hide requested while a file dialog is open is remembered and carried out when the dialog closes,
 * and setting RhinoIsInitialized to true runs the queued commands.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace RhinoSplash
{
  static class SplashController
  {
    /// <summary>
    /// Guards only the swap of the current form in HideView, so at most one caller takes a given
    /// form to close.
    /// </summary>
    private static readonly object m_lock_target = new object();
    private static Splash _splash;
    private static bool m_rhino_is_initialized = false;
    /// <summary>
    /// The second flag records a HideView request that arrived while a child dialog was open.
    /// </summary>
    private static bool m_child_dialog_visible, m_hide_after_child_dialog;

    /// <summary>While true the splash is not closed; a close asked for meanwhile happens when it turns false.</summary>
    public static bool ChildDialogVisible
    {
      get { return m_child_dialog_visible; }
      set
      {
        m_child_dialog_visible = value;
        // Turning the flag off performs a deferred hide once, because the pending flag is cleared
        // before HideView runs.
        if (!value && m_hide_after_child_dialog)
        {
          m_hide_after_child_dialog = false;
          HideView();
        }
      }
    }

    public static SplashData Data
    {
      get { return SplashData.Instance; }
    }

    public static CommandScheduler Commands
    {
      get { return CommandScheduler.Instance; }
    }

    private static Splash SplashForm
    {
      get { return _splash; }
      set
      {
        // Traces only when a live form is dropped; assigning null when the field is already null
        // is silent.
        if (value == null)
        {
          if (_splash != null)
            Program.DebugTrace("Splash is null");
        }
        _splash = value;
      }
    }

    public static bool IsOkToHideView
    {
      // The splash page is only hidden if "AutoHide" is true meaning
      // that it was the result of an automatic call to show it and not
      // a specific call because the user clicked on the Help menu to
      // show it.
      get
      {
        // All four conditions must hold: auto-hide mode, Rhino initialized, no child dialog, and a
        // non-blank template file; with an empty template setting the view stays open even after
        // startup.
        bool rc = AutoHide && RhinoIsInitialized;
        if (rc && ChildDialogVisible)
          rc = false;
        if (rc && string.IsNullOrWhiteSpace(Rhino.ApplicationSettings.FileSettings.TemplateFile))
          rc = false;
        return rc;
      }
    }

    public static bool AutoHide
    {
      get;
      set;
    }

    public static string GetFileOnCommandLine()
    {
      string[] args = Environment.GetCommandLineArgs();
      // Index 0 is the executable path. The first argument naming an existing file wins (an
      // absolute path starts with "/" like a switch), and null means none.
      for (int i = 1; i < args.Length; i++)
      {
        string filename = args[i];
        if (System.IO.File.Exists(filename))
          return filename;
      }
      return null;
    }

    public static bool IsFileOnCommandLine()
    {
      // True only when some argument after the executable path names an existing file.
      return !string.IsNullOrEmpty(GetFileOnCommandLine());
    }

    public static void SetFileToOpen(string filename)
    {
      if (SplashForm == null)
        return;
      SplashForm.SetFileToOpen(filename);
    }

    public static void ViewInvoke(MethodInvoker invoker)
    {
      Program.DebugTrace("ViewInvoke() Checking if SplashForm == null");
      if (SplashForm == null)
      {
        return;
      }

      Program.DebugTrace("ViewInvoke() Checking if SplashForm IsHandleCreated");
      if (!SplashForm.IsHandleCreated)
      {
        return; //this can happen if the splash form is created but scheduled to be destroyed
      }

      try
      {
        Program.DebugTrace("ViewInvoke() calling SplashForm.Invoke()");
        // Invoke runs the delegate synchronously on the form's thread and waits until it has
        // finished.
        SplashForm.Invoke(invoker);
        Program.DebugTrace("ViewInvoke() Invoke Complete");
      }
      catch (System.ComponentModel.InvalidAsynchronousStateException)
      {
        // Invoke raises this when the form's thread has ended; the call is then dropped.
        Program.DebugTrace("Caught InvalidAsynchronousStateException");
      }
    }

    public static void DisableSplash()
    {
      if (SplashForm == null)
      {
        return;
      }

      ViewInvoke(SplashForm.DisableMainBodyPanel);
    }

    public static void EnableSplash()
    {
      if (SplashForm == null)
      {
        return;
      }

      ViewInvoke(SplashForm.EnableMainBodyPanel);
    }


    public static void SetStatusText(string text)
    {
      if (SplashForm == null)
      {
        return;
      }

      SplashForm.SetStatusText(text);
    }

    public static void MakeTopmost(string statusText)
    {
      if (SplashForm == null)
      {
        return;
      }

      SplashForm.MakeTopmost(statusText);
    }

    public static void RhinoLoadComplete()
    {
      RhinoIsInitialized = true;
      Program.DebugTrace("SplashController.RhinoLoadComplete() called");
      if (SplashForm == null)
      {
        return;
      }

      SplashForm.RhinoLoadComplete();
    }

    public static void ShowFileOpenDialog()
    {
      // Set before the dialog opens so that any HideView during it is deferred instead of closing
      // the dialog's owner.
      ChildDialogVisible = true;
      List<string> types = SplashData.GetSupportedFileTypes();

      using OpenFileDialog dialog = new OpenFileDialog();
      var sb = new StringBuilder();
      // Entries are joined with "|": types "A" and "B" give the filter "A|B", and a null list
      // gives an empty filter.
      if (types != null)
      {
        foreach (string s in types)
        {
          if (sb.Length > 0)
            sb.Append("|");
          sb.Append(s);
        }
      }
      dialog.Filter = sb.ToString();

      // Returns once the user closes the dialog; only OK passes the chosen file on to Commands.
      var rc = dialog.ShowDialog(SplashForm);
      if (DialogResult.OK == rc)
        Commands.OpenFile(dialog.FileName);

      IntPtr parentWindow = Rhino.RhinoApp.MainWindowHandle();
      if (parentWindow != IntPtr.Zero)
      {
        // The main window is re-enabled after the dialog whatever the result.
        UnsafeNativeMethods.EnableWindow(parentWindow, true);
      }
      // Clearing the flag runs any hide that was requested while the dialog was open.
      ChildDialogVisible = false;
    }
    public static void UpdateLicensePane()
    {
      if (SplashForm == null)
      {
        return;
      }
      SplashForm.RefreshLicenseDetailsPane();
      SplashForm.InitializeLicensePane();
    }

    public static void DestroyView()
    {
      // Drops the reference without hiding or closing the form.
      SplashForm = null;
    }

    private static void SafeShowView(bool asHelpScreen)
    {
      if (SplashForm == null)
      {
        // The form is topmost only while Rhino is still starting; a form created after
        // initialization is not.
        SplashForm = new Splash()
        {
          TopMost = !RhinoIsInitialized
        };
        SplashForm.InitializeView();
      }

      SplashForm.ShowingAsHelp = asHelpScreen;
      if (asHelpScreen)
      {
        Program.DebugTrace("-- Showing Help UI --");
        var rhinowin = Rhino.RhinoApp.MainWindow();
        // The help view is modal and owned by Rhino's main window.
        SplashForm.ShowDialog(rhinowin);
      }
      else
      {
        // ShowDialog blocks this thread until the form closes; a form that is already visible is
        // left as it is.
        if (!SplashForm.Visible)
          SplashForm.ShowDialog();
      }
    }

    /// <summary>
    /// Show the view
    /// </summary>
    public static void ShowView(bool asHelpScreen)
    {
      // Help requests turn auto-hide off, so IsOkToHideView stays false for them.
      AutoHide = !asHelpScreen;
      if (asHelpScreen && SplashForm != null)
      {
        // With a child dialog open, the existing splash is kept and the help request is ignored;
        // otherwise the splash is closed so that a fresh form is built as help.
        if (ChildDialogVisible)
          return;
        HideView();
      }

      MethodInvoker safcall = null;

      // With no form, or a form without a handle, the view is shown on the calling thread; a live
      // form has the call marshalled to its own thread.
      if (SplashForm == null)
      {
        Program.DebugTrace("SplashController::SplashForm.ShowView() SplashForm == null");
        SafeShowView(asHelpScreen);
      }
      else if (!SplashForm.IsHandleCreated)
      {
        Program.DebugTrace("SplashController::SplashForm.ShowView() SplashForm != null; IsHandleCreated == false");
        SafeShowView(asHelpScreen);
      }
      else
      {
        if (safcall == null)
        {
          safcall = () =>
          {
            SafeShowView(asHelpScreen);
          };
        }

        ViewInvoke(safcall);
      }
    }

    public static bool SplashShowingAsHelp
    {
      get
      {
        return (SplashForm != null) && (SplashForm.ShowingAsHelp);
      }
    }

    /// <summary>
    /// Hide the view
    /// </summary>
    public static void HideView()
    {
      Program.DebugTrace("SplashController.HideView() starting");
      if (ChildDialogVisible)
      {
        // The request is remembered and runs when ChildDialogVisible turns false.
        m_hide_after_child_dialog = true;
        return;
      }
      try
      {
        Splash existing;

        // Taking and clearing the field under the lock leaves later callers a null, so each form
        // is closed once; a form without a handle is dropped without being closed.
        lock (m_lock_target)
        {
          existing = SplashForm;
          SplashForm = null;
          if (null != existing)
          {
            if (!existing.IsHandleCreated)
              existing = null;
          }
        }

        if (null == existing)
          return;

        // Hide and Close run on the form's thread, and Invoke waits until both have finished.
        existing.Invoke(new MethodInvoker(() =>
          {
            Program.DebugTrace("SplashController.HideView() MethodInvoker starting");
            if (null != existing)
            {
              Program.DebugTrace("SplashController.HideView() MethodInvoker calling Splash.Hide()");
              existing.Hide();
              Program.DebugTrace("SplashController.HideView() MethodInvoker calling Splash.Close()");
              existing.Close();
            }
            Program.DebugTrace("SplashController.HideView() MethodInvoker complete");
          }));
      }
      catch (InvalidOperationException ex)
      {
        // Invoke throws this when the form can no longer take calls; the error is reported and not
        // rethrown.
        Program.DebugTrace("SplashController.HideView() exception caught: " + ex.Message);
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      Program.DebugTrace("SplashController.HideView() ending");
    }

    public static void SetActiveTab(Tabs activeTab)
    {
      if (SplashForm == null)
        return;
      SplashForm.SetActiveTab(activeTab);
    }

    public static bool RecentFileExists
    {
      get
      {
        string[] recent_files = Rhino.ApplicationSettings.FileSettings.RecentlyOpenedFiles();
        bool rc = false;
        // Any non-blank entry makes the result true; an empty list gives false.
        foreach (string filename in recent_files)
        {
          if (!string.IsNullOrWhiteSpace(filename))
            rc = true;
        }
        return rc;
      }
    }

    public static bool RhinoIsInitialized
    {
      get
      {
        return m_rhino_is_initialized;
      }
      set
      {
        // Only a change triggers work, so repeated true assignments run the queue once; going
        // false and then true again would run it a second time.
        if (value != m_rhino_is_initialized)
        {
          m_rhino_is_initialized = value;
          if (m_rhino_is_initialized)
          {
            if (Commands != null)
              Commands.ExecuteCommandQueue();
          }
        }
      }
    }
  }
}
