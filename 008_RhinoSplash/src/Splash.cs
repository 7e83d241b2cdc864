/*
 * Shows the borderless startup window that fades in over the Rhino main window, offers New, Recent
 * and License tabs beside news and tips, and fades itself away once Rhino is ready or the window
 * loses focus. Splash_Load wires events and timers, and Splash_Shown starts the fade-in. Two
 * timers drive most behavior: the autohide timer waits for Rhino to initialize and then calls
 * BeginFade, and the fade timer steps Opacity, calling PushOnTopOfMainFrame on each tick to keep
 * the splash directly above the main window. WndProc rewrites z-order changes only after
 * UseCustomWndProc is switched on. Public methods that may run on another thread marshal to the UI
 * thread with Invoke before touching controls, and ShowingAsHelp turns off the autohide timer, the
 * startup progress display and all z-order management.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Rhino;
using Rhino.UI;
using Rhino.ApplicationSettings;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RhinoSplash
{
  class Splash : Form
  {
    /// <summary>
    /// First autohide interval, used while Rhino is still starting; AutohideTimerTick drops to the
    /// shorter interval below once Rhino reports it is initialized.
    /// </summary>
    private const int AUTOHIDE_TIMER_INTERVAL = 2000;
    private const int AUTOHIDE_TIMER_INTERVAL_AFTER_INITINSTANCE = 200;
    private const int FADE_TIMER_INTERVAL = 50;
    /// <summary>
    /// Fade durations feed FadeTimerTick's step size: 500 / 50 gives 10 ticks from fully opaque to
    /// invisible, and 300 / 50 gives 6 ticks for the fade-in.
    /// </summary>
    private const double FADEOUT_DURATION = 500.0; // milliseconds
    private const double FADEIN_DURATION = 300.0; // milliseconds

    /// <summary>
    /// The standard Win32 insert-after value that takes a window out of the topmost band when
    /// passed to SetWindowPos.
    /// </summary>
    private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
    private const uint SWP_NOSIZE_NOMOVE_NOREDRAW_NOACTIVATE = 0x001B;

    /// <summary>
    /// Stays null until Splash_Load creates it, and is never created in help mode, so Splash_Shown
    /// checks for null before starting it.
    /// </summary>
    private Timer m_autohide_timer; // disabled for help
    private readonly Timer m_fade_timer;
    /// <summary>
    /// True from Splash_Shown until BeginFade; picks the fade direction and whether hovering the
    /// mouse holds the fade.
    /// </summary>
    private bool m_fading_in;
    /// <summary>
    /// Set only once a serial number has been written into the license text; until then
    /// RefreshLicenseDetailsPane rebuilds the text on every paint of the main body.
    /// </summary>
    bool m_bLicenseIsInitialized;
    /// <summary>
    /// Makes RefreshLicenseDetailsPane force the License tab at most once, so later repaints don't
    /// keep pulling the user back to it.
    /// </summary>
    bool m_bLicenseTabForced;

    /// <summary>
    /// Color the license text returns to when the mouse leaves it; matches the DarkGray the
    /// designer gives it at start.
    /// </summary>
    static Color DimTextColor { get { return Color.DarkGray; } }

    #region windows form designer stuff
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Button m_btnClose;
    private UpdateAvailableControl m_panel_UpdateAvailable;
    public ThumbnailView m_ThumbnailView; //Accessed by SplashController.cs
    private System.Windows.Forms.Panel MainBodyPanel;
    private System.Windows.Forms.Label label_copyright;
    private System.Windows.Forms.Panel WaitPanel;
    private TabPanel m_TabPanel;
    private TemplatePanel m_TemplatePanel;
    private ToolTip m_toolTip;
    private Thumbnail m_opening_thumbnail;
    private Label label5;
    private ProgressBar progressBar2;
    private Label labelRhinoIsStarting;
    private Label labelTips;
    private RssView m_RssTips;
    private Label labelNews;
    private RssView m_RssNews;
    private PictureBox pictureBox1;
    private PictureBox pictureBox2;
    private TextBox m_txtLicenseInfo;
    private LicensePanel m_LicensePanel;
    #endregion

    /// <summary>
    /// When true the form runs as a help window: no autohide timer, no progress bar, no z-order
    /// handling and no fade on deactivation.
    /// </summary>
    public bool ShowingAsHelp { get; set; }

    /// <summary>
    /// Keeps a copy of the native handle that can be read without going through the Handle
    /// property, and that is zero whenever no window exists; the native z-order calls are guarded
    /// on it.
    /// </summary>
    protected override void OnHandleCreated(System.EventArgs e) {
      base.OnHandleCreated(e);
      m_safe_handle = this.Handle;
    }
    protected override void OnHandleDestroyed(EventArgs e) {
      m_safe_handle = IntPtr.Zero;
      base.OnHandleDestroyed(e);
    }
    private IntPtr m_safe_handle = IntPtr.Zero;

    /// <summary>
    /// The fade timer is added to the components container, which exists only after
    /// InitializeComponent, so it is disposed together with the form.
    /// </summary>
    public Splash()
    {
      InitializeComponent();
      m_fade_timer = new Timer(this.components);
    }

    /// <summary>
    /// Off until TurnOnWndProc or RhinoLoadComplete sets it, so WndProc leaves window-position
    /// messages untouched during early startup.
    /// </summary>
    bool UseCustomWndProc { get;set;}

    protected override void WndProc(ref Message m)
    {
      // Only position-changing messages are rewritten, and only once a native handle exists and
      // the custom handling has been switched on.
      if (this.UseCustomWndProc && (m_safe_handle != IntPtr.Zero) && (m.Msg == UnsafeNativeMethods.WM_WINDOWPOSCHANGING))
      {
        if (!this.ShowingAsHelp && !this.TopMost) // maintain order of helper window and TopMost window. The singleTopMostWindow should stay on top, then the (if showing) help window, then rhino.
        {
          IntPtr hwndRhino = Rhino.RhinoApp.MainWindowHandle();
          if (hwndRhino != IntPtr.Zero)
          {
            // Copies the WINDOWPOS the system is about to apply, so that its insert-after window
            // can be changed and written back before the default handler acts on it.
            WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));
            if ((wp.flags & UnsafeNativeMethods.SWP_NOZORDER) == 0) //z-order is changing
            {
              // GW_HWNDPREV gives the window just above Rhino; inserting the splash after that
              // window places it immediately above the main window.
              IntPtr h1 = UnsafeNativeMethods.GetWindow(hwndRhino, UnsafeNativeMethods.GW_HWNDPREV);
              if (h1 != m_safe_handle) // splash should go in front of mainframe
              {
                wp.hwndInsertAfter = h1; //InsertAfter is the "InsertBefore" window. Windows TOPFROM are above lower in Z order.
                // Writes the changed structure back into the message memory, so base.WndProc
                // applies the new z-order instead of the requested one.
                Marshal.StructureToPtr(wp, m.LParam, true);
              }
            }
          }
        }
      }
      base.WndProc(ref m);
    }

    /// <summary>
    /// Keeps the splash directly above the Rhino main window in z-order; called on every tick of
    /// both timers. It does nothing in help mode or before Rhino has initialized and a handle
    /// exists, and it hides the splash when the main window is disabled.
    /// </summary>
    void PushOnTopOfMainFrame()
    {
      if (this.ShowingAsHelp) return;
      if (!SplashController.RhinoIsInitialized || m_safe_handle == IntPtr.Zero)
        return;
      IntPtr hwndRhino = Rhino.RhinoApp.MainWindowHandle();
      if (hwndRhino == IntPtr.Zero)
        return;
      if (!UnsafeNativeMethods.IsWindowEnabled(hwndRhino))
      {
        SplashController.HideView();
        return;
      }

      // A topmost splash is lowered out of the topmost band and Rhino is slotted right behind it,
      // unless a child dialog is showing, in which case the topmost state is kept.
      if (this.TopMost)
      {
        if (SplashController.ChildDialogVisible)
          return;
        // The TopMost property is only changed on the UI thread; the native call below still
        // removes topmost status from any thread.
        if (!this.InvokeRequired) this.TopMost = false; //false from any thread causes no end of thread cross exceptions
        //Set the main Rhino wnd underneath the TopMost one.
        UnsafeNativeMethods.SetWindowPos(m_safe_handle, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOREDRAW_NOACTIVATE);
        UnsafeNativeMethods.SetWindowPos(hwndRhino, m_safe_handle, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOREDRAW_NOACTIVATE);
      }

      // If the window above Rhino is already the splash nothing moves; otherwise the splash is
      // inserted after that window, landing just above Rhino.
      IntPtr h = UnsafeNativeMethods.GetWindow(hwndRhino, UnsafeNativeMethods.GW_HWNDPREV);
      if (h != m_safe_handle) // splash should go in front of mainframe
      {
        IntPtr h2 = IntPtr.Zero;
        // The window above the splash is taken to be the child dialog and is read before the
        // splash moves, so it can be put back in front of the splash afterward.
        if (SplashController.ChildDialogVisible)
        {
          h2 = UnsafeNativeMethods.GetWindow(m_safe_handle, UnsafeNativeMethods.GW_HWNDPREV); //get the dialog.
        }

        UnsafeNativeMethods.SetWindowPos(m_safe_handle, h, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOREDRAW_NOACTIVATE); //Put the splash in front of rhino.

        if (h2 != IntPtr.Zero)
          UnsafeNativeMethods.SetWindowPos(h2, m_safe_handle, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOREDRAW_NOACTIVATE); // put child in front of splash

      }

      //turn this on only *after* we've done any Z-order changing
      Rhino.RhinoApp.MainApplicationWindow.Invoke((Action)this.TurnOnWndProc);
    }

    /// <summary>
    /// This is required instead of using BeginInvoke() because WndProc is other wise called "too soon" while rhino is still busy with *other stuff* during start up
    /// </summary>
    void TurnOnWndProc()
    {
      // Waits for Rhino to finish pending work before enabling the custom WndProc handling.
      RhinoApp.Wait();
      this.UseCustomWndProc = true;
    }

    /// <summary>
    /// Setting ActiveTab on the tab panel raises TabDeactivated and TabActivated, which switch
    /// which content panel is visible.
    /// </summary>
    public void SetActiveTab(Tabs activeTab) { m_TabPanel.ActiveTab = activeTab; }

    private void Splash_Load(object sender, EventArgs e)
    {
      Trace.WriteLine("Splash_Load() - setting initial position");
      SetInitialPosition();

      m_RssNews.SetRssData(SplashController.Data.NewsItems);
      m_RssTips.SetRssData(SplashController.Data.TipsItems);

      Localization.LocalizeForm(this);

      // Set Rhino copyright date based on Rhino build date
      try
      {
        string strProcessPath = Process.GetCurrentProcess().MainModule.FileName;
        var fInfo = FileVersionInfo.GetVersionInfo(strProcessPath);
        string sBuildDate = fInfo.FileBuildPart.ToString();
        int nYear = 2012;
        if (sBuildDate.Length == 5)
        {
          nYear = 2010 + Int32.Parse(sBuildDate.Substring(0, 1));
        }
        else if (sBuildDate.Length == 4)
        {
          nYear = Int32.Parse(sBuildDate);
        }
        label_copyright.Text = label_copyright.Text.Replace("[YEAR]", nYear.ToString());
      }
      catch
      {
        label_copyright.Text = label_copyright.Text.Replace("[YEAR]", "2012");
      }

      // Both handlers are attached to events that outlive the form; Splash_FormClosed detaches
      // them again.
      SplashController.Data.UpdateIsAvailable += ShowUpdateAvailableUserInterface;
      SplashController.Commands.RhinoCommandEnqueued += SplashController.DisableSplash;

      // A file given on the command line is shown in the wait panel, the body is disabled so no
      // other file can be picked, and a close of the splash is scheduled.
      if (!ShowingAsHelp && SplashController.IsFileOnCommandLine())
      {
        SetFileToOpen(SplashController.GetFileOnCommandLine());
        DisableMainBodyPanel();
        SplashController.Commands.ScheduleCloseSplash();
      }
      else
      {
        EnableMainBodyPanel();
      }

      // Without the autohide timer a help window only fades out when the user closes it.
      if (!ShowingAsHelp)
      {
        m_autohide_timer = new Timer(this.components);
        m_autohide_timer.Interval = AUTOHIDE_TIMER_INTERVAL;
        m_autohide_timer.Tick += AutohideTimerTick;
      }
      m_fade_timer.Tick += FadeTimerTick;
      m_fade_timer.Interval = FADE_TIMER_INTERVAL;
      progressBar2.Visible = (!ShowingAsHelp);
      labelRhinoIsStarting.Visible = (!ShowingAsHelp); 
      m_TabPanel.TabActivated += TabActivated;
      m_TabPanel.TabDeactivated += TabDeactivated;

      // Stretches the main body down to the form's bottom edge.
      MainBodyPanel.Height = Height - MainBodyPanel.Top;

      m_TemplatePanel.TemplateList.LinkClicked += TemplateList_LinkClicked;
      // Evaluation installs and expiring licenses start on the License tab; otherwise Recent is
      // shown if any recent file exists, and New if none does.
      if ((RhinoApp.InstallationType == Installation.Evaluation) || (RhinoApp.InstallationType == Installation.EvaluationTimed) || (RhinoApp.LicenseExpires == true))
        SetActiveTab(Tabs.License);
      else
        SetActiveTab(SplashController.RecentFileExists ? Tabs.Recent : Tabs.New);

    }

    /// <summary>
    ///  This method adapted from Rhino. MainFrame.SetWindowPosition() 
    /// </summary>
    private void SetInitialPosition()
    {
      // Centers the splash on the working area of the screen that holds Rhino's saved main-window
      // rectangle. For example a working area at (0,0) of 1920x1040 and an 800x600 form give a
      // location of (560, 220). Without a saved rectangle the form is centered on the screen.
      Rectangle rc;
      System.Windows.Forms.FormWindowState state;
      if (Rhino.ApplicationSettings.AppearanceSettings.InitialMainWindowState(out rc, out state))
      {
          Rectangle workingArea = Screen.GetWorkingArea(rc);
          this.StartPosition = FormStartPosition.Manual;
          this.Location = new Point(workingArea.Location.X + (workingArea.Width - this.Width) / 2, workingArea.Location.Y + (workingArea.Height - this.Height) / 2);
      }
      else
      {
        this.StartPosition = FormStartPosition.CenterScreen;
      }
    }

    // We hinge all our major logic off this timer.
    private void FadeTimerTick(object sender, EventArgs e)
    {

      // Re-asserts z-order on every tick, fade-in or fade-out alike.
      PushOnTopOfMainFrame();

      // While fading out, topmost is dropped once Rhino is initialized, and a mouse inside the
      // form holds opacity at 0.99 and returns; the timer keeps running, so the fade starts again
      // from 0.99 when the mouse leaves.
      if (!this.m_fading_in)
      {
        if (TopMost && SplashController.RhinoIsInitialized)
        {
          TopMost = false;
        }

        var mousePosition = Cursor.Position;
        if (DesktopBounds.Contains(mousePosition))
        {
          Opacity = 0.99;
          return;
        }
      }

      // A visible child dialog pins the splash nearly opaque in either direction until the dialog
      // closes.
      if (SplashController.ChildDialogVisible)
      {
        Opacity = 0.99;
        return;
      }

      var o = Opacity;

      // Near the end of the fade-in the splash leaves topmost, so that Rhino windows can go above
      // it.
      if (m_fading_in && o > 0.9)
      {
        TopMost = false;
      }
      
      var duration = m_fading_in ? FADEIN_DURATION : FADEOUT_DURATION;
      // Ticks needed to cross the whole 0 to 1 range. Fading in: 300 / 50 = 6, so +1/6 per tick;
      // fading out: 500 / 50 = 10, so -0.1 per tick.
      var steps_until_half_transparent = duration / m_fade_timer.Interval;
      var opacity_incr = m_fading_in ? 1.0 / steps_until_half_transparent : -1.0 / steps_until_half_transparent;

      o += opacity_incr;
      // Clamping keeps Opacity within 0 to 1 when the last step overshoots, for example 0.05 -
      // 0.1.
      if (o <= 0.0)
      {        
        o = 0.0;
      }
      if (o >= 1.0)
      {
        o = 1.0;
      }
      Opacity = o;

      // Fully faded out: the timer stops and the controller hides the view; a later BeginFade
      // returns early at this opacity.
      if (o < 0.0001)
      {
        Program.DebugTrace("Opacity of 0 reached");
        m_fade_timer.Stop();
        SplashController.HideView();
      }

      // Fully faded in: the timer stops until BeginFade restarts it, and the usage-statistics
      // dialog is shown modally over the splash if it has not been shown before.
      if (o > 0.9999)
      {
        m_fade_timer.Stop();
        using var usage_stats_form = new UsageStatsEnabledDialog();
        if (!usage_stats_form.HasBeenShown)
          usage_stats_form.ShowDialog(this);
      }
    }

    // We hinge all our major logic off this timer.
    private void AutohideTimerTick(object sender, EventArgs e)
    {
      PushOnTopOfMainFrame();
      
      var hwndRhino = Rhino.RhinoApp.MainWindowHandle();
      if (hwndRhino != IntPtr.Zero)
      {
        //Off top and visible. Hide self.
        if (!UnsafeNativeMethods.IsWindowEnabled(hwndRhino))
        {
          m_autohide_timer.Stop();
          SplashController.HideView();
          return;
        }
        else
        {
          if (SplashController.RhinoIsInitialized)
          {
            m_autohide_timer.Interval = AUTOHIDE_TIMER_INTERVAL_AFTER_INITINSTANCE; //now that we're initialized we can response quickly.
            if (!this.ShowingAsHelp && !SplashController.ChildDialogVisible)
            {
              BeginFade();
            }
          }
        }
      }
    }
    /// <summary>
    /// Starts the fade-in from fully transparent; the autohide timer runs in parallel and later
    /// switches the fade timer to fading out.
    /// </summary>
    private void Splash_Shown(object sender, EventArgs e)
    {

      // the splash screen is modeless, we don't want the user popping it
      // of the front of the screen by switching apps or having an autohide
      // timer expire

      // start timers
      if (!this.ShowingAsHelp && m_autohide_timer != null)
      {
        m_autohide_timer.Start();
      }
      Opacity = 0.0;
      m_fading_in = true;

      m_fade_timer.Start();
    }

    /// <summary>
    /// The rectangle is shrunk by one pixel because a one-pixel GDI+ outline covers the right and
    /// bottom coordinates, which would otherwise fall outside the client area.
    /// </summary>
    private void Splash_Paint(object sender, PaintEventArgs e)
    {
      Rectangle rect = this.ClientRectangle;
      rect.Width -= 1;
      rect.Height -= 1;
      using (Pen pen = new Pen(UiColors.Border, 1))
        e.Graphics.DrawRectangle(pen, rect);
    }

    /// <summary>
    /// Losing activation starts the fade-out, but only outside help mode and when the controller
    /// reports the view may be hidden.
    /// </summary>
    private void Splash_Deactivate(object sender, EventArgs e)
    {
      if (!this.ShowingAsHelp && SplashController.IsOkToHideView)
      {
        BeginFade();
      }
    }

    private void TemplateList_LinkClicked(object sender, LinkClickedEventArgs e)
    {
      Program.DebugTrace("View.Splash.TemplateList_LinkClicked() called");
      SplashController.Commands.OpenTemplateFile(e.url);
    }

    /// <summary>
    /// Hides the panel of the tab being left; any tab other than New, Recent or License, such as
    /// None, throws.
    /// </summary>
    private void TabDeactivated(object sender, TabDeactivatedEventArgs e)
    {
      if (e.tab == Tabs.New)
        m_TemplatePanel.Visible = false;
      else if (e.tab == Tabs.Recent)
        m_ThumbnailView.Visible = false;
      else if (e.tab == Tabs.License)
        m_LicensePanel.Visible = false;
      else
        throw new Exception("Unexpected tab: " + e.tab.ToString());
    }

    /// <summary>
    /// The Recent tab's thumbnail view is built and filled with the recent file list only on its
    /// first activation; later activations just show it.
    /// </summary>
    private void TabActivated(object sender, TabActivatedEventArgs e)
    {
      Program.DebugTrace("TabActivated()");
      if (e.tab == Tabs.New)
      {
        m_TemplatePanel.Visible = true;
      }
      if (e.tab == Tabs.License)
      {
        m_LicensePanel.Visible = true;
      }
      if (e.tab == Tabs.Recent)
      {
        if (!m_ThumbnailView.Constructed)
        {
          m_ThumbnailView.Construct();
          ShowRecentFileList();
        }
        m_ThumbnailView.Visible = true;
      }
    }

    private void Splash_FormClosed(object sender, FormClosedEventArgs e)
    {
      Program.DebugTrace("View.Splash.Splash_FormClosed called");
      // The events are static: a closed splash must not be called on again.
      SplashController.Data.UpdateIsAvailable -= ShowUpdateAvailableUserInterface;
      SplashController.Commands.RhinoCommandEnqueued -= SplashController.DisableSplash;
      SplashController.DestroyView();
    }

    /// <summary>
    /// Only Alt+O is handled; it asks the controller to show the open dialog, and every other key
    /// is ignored.
    /// </summary>
    private void Splash_KeyDown(object sender, KeyEventArgs e)
    {
      Program.DebugTrace("View.Splash.Splash_KeyDown() called");
      if (!e.Alt)
        return;
      switch (e.KeyCode)
      {
        case Keys.O:
          SplashController.Commands.ShowOpenDialog();
          break;
      }
    }

    /// <summary>
    /// The update event may be raised off the UI thread, so the slide-in is marshaled with Invoke
    /// before it touches the panel.
    /// </summary>
    private void ShowUpdateAvailableUserInterface()
    {
      Program.DebugTrace("View.Splash.Data_UpdateIsAvailable() called");
      if (this.InvokeRequired)
      {
        this.Invoke((MethodInvoker)m_panel_UpdateAvailable.SlideIn);
        return;
      }
      m_panel_UpdateAvailable.SlideIn();
    }

    /// <summary>
    /// Disables the body so no other file can be picked. The wait panel appears only before Rhino
    /// has initialized and only if a file name has been set for opening.
    /// </summary>
    public void DisableMainBodyPanel()
    {
      Program.DebugTrace("View.Splash.DisableMainBodyPanel() called");
      if (InvokeRequired)
      {
        Program.DebugTrace("View.Splash.DisableMainBodyPanel() invoking self");
        Invoke((Action)DisableMainBodyPanel);
        return;
      }

      MainBodyPanel.Enabled = false;

      if (!SplashController.RhinoIsInitialized && m_opening_thumbnail != null && !String.IsNullOrEmpty(m_opening_thumbnail.Filename))
      {
        WaitPanel.Visible = true;
        WaitPanel.TabIndex = 1000;
      }
      
      Program.DebugTrace("View.Splash.DisableMainBodyPanel() returning");
    }

    /// <summary>
    /// Re-enables the body and always hides the wait panel, whatever DisableMainBodyPanel showed.
    /// </summary>
    public void EnableMainBodyPanel()
    {
      Program.DebugTrace("View.Splash.EnableMainBodyPanel() called");
      if (InvokeRequired)
      {
        Program.DebugTrace("View.Splash.EnableMainBodyPanel() invoking self");
        Invoke((Action)EnableMainBodyPanel);
        return;
      }

      MainBodyPanel.Enabled = true;
      WaitPanel.Visible = false;
      Program.DebugTrace("View.Splash.EnableMainBodyPanel() returning");
    }

    /// <summary>
    /// Turns on the custom WndProc handling directly, outside help mode and once a handle exists.
    /// If the Rhino main window is disabled and no child dialog is visible, the splash is hidden
    /// and the progress display is left unchanged.
    /// </summary>
    public void RhinoLoadComplete()
    {
      if (!this.ShowingAsHelp && (m_safe_handle != IntPtr.Zero))
      {
        this.UseCustomWndProc = true;
        IntPtr hwndRhino = Rhino.RhinoApp.MainWindowHandle();
        if (!SplashController.ChildDialogVisible && (hwndRhino != IntPtr.Zero) && !UnsafeNativeMethods.IsWindowEnabled(hwndRhino))
        {
          SplashController.HideView();
          return;
        }
      }
     
      if (this.InvokeRequired)
      {
        this.Invoke((Action)(RhinoLoadCompleteHelper));
      }
      else
      {
        RhinoLoadCompleteHelper();
      }
    
    }

    /// <summary>
    /// Removes the startup progress bar and status label; callers run it on the UI thread.
    /// </summary>
    private void RhinoLoadCompleteHelper()
    {
      progressBar2.Visible = false;
      labelRhinoIsStarting.Visible = false;
    }

    private void m_txtLicenseInfo_MouseEnter(object sender, EventArgs e)
    {
      m_txtLicenseInfo.ForeColor = Color.Black;
    }

    private void m_txtLicenseInfo_MouseLeave(object sender, EventArgs e)
    {
      m_txtLicenseInfo.ForeColor = DimTextColor;
    }

    private void m_btnClose_Click(object sender, EventArgs e)
    {
      Close();
      SplashController.DestroyView();
    }

    private void m_panel_UpdateAvailable_UpdateAvailable()
    {
      Program.DebugTrace("View.Splash.m_panel_UpdateAvailable_UpdateAvailable() called");
      // install updates and restart
      SplashController.Commands.InstallUpdatesAndRestart();
    }

    /// <summary>
    /// Refreshes the license text on each repaint until the serial number is known, then draws a
    /// one-pixel border inset by one pixel on every side.
    /// </summary>
    private void MainBodyPanel_Paint(object sender, PaintEventArgs e)
    {
      RefreshLicenseDetailsPane();
      Rectangle rect = MainBodyPanel.ClientRectangle;
      rect.Offset(1, 1);
      rect.Width -= 2;
      rect.Height -= 2;
      using var pen = new Pen(Color.DarkGray, 1);
      e.Graphics.DrawRectangle(pen, rect);
    }

    /// <summary>
    /// Must run after the controller's Data and Commands exist; it throws otherwise, before any
    /// handler is attached.
    /// </summary>
    public void InitializeView()
    {
      if (SplashController.Data == null) throw new Exception("SplashController.Data must be initialized prior to initializing the View");
      if (SplashController.Commands == null) throw new Exception("SplashController.Commands must be initialized prior to initializing the View");
      m_panel_UpdateAvailable.UpdateAvailable += m_panel_UpdateAvailable_UpdateAvailable;
    }

    /// <summary>
    /// Shows the exception modally, owned by the splash.
    /// </summary>
    public void DisplayException(Exception ex)
    {
      var f = new ExceptionForm(ex);
      f.ShowDialog(this);
      f.Activate();
    }

    /// <summary>
    /// Switches the fade timer to fading out. It does nothing if the form is already transparent,
    /// so repeated calls from the autohide timer or deactivation don't restart a finished fade.
    /// </summary>
    public void BeginFade()
    {
      if (Opacity < 0.0001)
        return;

      Program.DebugTrace("View.Splash.BeginFade() starting");
      m_fading_in = false;
      m_fade_timer.Start();
      Program.DebugTrace("View.Splash.BeginFade() ending");
    }

    /// <summary>
    /// The splash appears without taking focus from the window that has it.
    /// </summary>
    protected override bool ShowWithoutActivation
    {
      get { return true; }
    }

    public void SetStatusText(string text)
    {
      Program.DebugTrace("View.Splash.SetStatusText called");
      if (this.InvokeRequired)
      {
        Program.DebugTrace("View.Splash.SetStatusText invoking self");
        this.Invoke((Action)(() => { this.labelRhinoIsStarting.Text = text; }));
      }
      else
      {
        this.labelRhinoIsStarting.Text = text;
      }
    }

    /// <summary>
    /// Puts the splash in the topmost band with new status text; PushOnTopOfMainFrame and the fade
    /// ticks take it out again once Rhino is initialized and no child dialog is showing.
    /// </summary>
    public void MakeTopmost(string statusText)
    {
      Program.DebugTrace("View.Splash.SetStatusText called");
      if (this.InvokeRequired)
      {
        Program.DebugTrace("View.Splash.SetStatusText invoking self");
        this.Invoke((Action)(() => { this.TopMost = true; this.labelRhinoIsStarting.Text = statusText; }));
      }
      else
      {
        this.TopMost = true;
        this.labelRhinoIsStarting.Text = statusText;
      }
    }

    private void ShowRecentFileList()
    {
      m_ThumbnailView.SetFiles(SplashController.Data.RecentFiles);
      m_ThumbnailView.Invalidate();
    }

    /// <summary>
    /// Re-invokes itself on the UI thread with the captured file name, then loads that file into
    /// the wait panel's thumbnail.
    /// </summary>
    public void SetFileToOpen(string filename)
    {
      Program.DebugTrace("View.Splash.SetFileToOpen() called");
      if (this.InvokeRequired)
      {
        Program.DebugTrace("View.Splash.SetFileToOpen() invoking self");
        this.Invoke((MethodInvoker)(() => { SetFileToOpen(filename); }));
        return;
      }
      m_opening_thumbnail.SetFile(filename);
      Program.DebugTrace("View.Splash.SetFileToOpen() returning");
    }

    /// <summary>
    /// Disposing the components container also disposes the tooltip and both timers, since all of
    /// them were created with it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Designer Generated Code
    /// <summary>
    /// Builds the control tree: the main body holds the tab content panels, logo and progress
    /// display, and most surfaces route MouseDown to DragForm so the borderless form can be
    /// dragged. The form starts at opacity zero and hidden from the taskbar, which Splash_Shown
    /// relies on for the fade-in.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
        this.MainBodyPanel = new System.Windows.Forms.Panel();
        this.labelRhinoIsStarting = new System.Windows.Forms.Label();
        this.progressBar2 = new System.Windows.Forms.ProgressBar();
        this.pictureBox1 = new System.Windows.Forms.PictureBox();
        this.label_copyright = new System.Windows.Forms.Label();
        this.WaitPanel = new System.Windows.Forms.Panel();
        this.label5 = new System.Windows.Forms.Label();
        this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.labelTips = new System.Windows.Forms.Label();
        this.labelNews = new System.Windows.Forms.Label();
        this.pictureBox2 = new System.Windows.Forms.PictureBox();
        this.m_btnClose = new System.Windows.Forms.Button();
        this.m_txtLicenseInfo = new System.Windows.Forms.TextBox();
        this.m_panel_UpdateAvailable = new RhinoSplash.UpdateAvailableControl();
        this.m_opening_thumbnail = new RhinoSplash.Thumbnail();
        this.m_TabPanel = new RhinoSplash.TabPanel();
        this.m_TemplatePanel = new RhinoSplash.TemplatePanel();
        this.m_ThumbnailView = new RhinoSplash.ThumbnailView();
        this.m_LicensePanel = new RhinoSplash.LicensePanel();
        this.m_RssTips = new RhinoSplash.RssView();
        this.m_RssNews = new RhinoSplash.RssView();
        this.MainBodyPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
        this.WaitPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
        this.SuspendLayout();
        // 
        // MainBodyPanel
        // 
        resources.ApplyResources(this.MainBodyPanel, "MainBodyPanel");
        this.MainBodyPanel.BackColor = System.Drawing.Color.White;
        this.MainBodyPanel.Controls.Add(this.labelRhinoIsStarting);
        this.MainBodyPanel.Controls.Add(this.progressBar2);
        this.MainBodyPanel.Controls.Add(this.m_TemplatePanel);
        this.MainBodyPanel.Controls.Add(this.m_ThumbnailView);
        this.MainBodyPanel.Controls.Add(this.m_LicensePanel);
        this.MainBodyPanel.Controls.Add(this.pictureBox1);
        this.MainBodyPanel.Name = "MainBodyPanel";
        this.MainBodyPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.MainBodyPanel_Paint);
        this.MainBodyPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // labelRhinoIsStarting
        // 
        resources.ApplyResources(this.labelRhinoIsStarting, "labelRhinoIsStarting");
        this.labelRhinoIsStarting.BackColor = System.Drawing.Color.Transparent;
        this.labelRhinoIsStarting.ForeColor = System.Drawing.Color.Gray;
        this.labelRhinoIsStarting.Name = "labelRhinoIsStarting";
        this.labelRhinoIsStarting.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // progressBar2
        // 
        resources.ApplyResources(this.progressBar2, "progressBar2");
        this.progressBar2.MarqueeAnimationSpeed = 30;
        this.progressBar2.Name = "progressBar2";
        this.progressBar2.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        this.m_toolTip.SetToolTip(this.progressBar2, resources.GetString("progressBar2.ToolTip"));
        this.progressBar2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // pictureBox1
        // 
        resources.ApplyResources(this.pictureBox1, "pictureBox1");
        this.pictureBox1.Image = global::RhinoSplash.Properties.Resources.Rhino_5_Logo_Final;
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.TabStop = false;
        this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // label_copyright
        // 
        resources.ApplyResources(this.label_copyright, "label_copyright");
        this.label_copyright.ForeColor = System.Drawing.Color.DarkGray;
        this.label_copyright.Name = "label_copyright";
        this.label_copyright.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // WaitPanel
        // 
        this.WaitPanel.BackColor = System.Drawing.Color.White;
        this.WaitPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.WaitPanel.Controls.Add(this.label5);
        this.WaitPanel.Controls.Add(this.m_opening_thumbnail);
        resources.ApplyResources(this.WaitPanel, "WaitPanel");
        this.WaitPanel.Name = "WaitPanel";
        // 
        // label5
        // 
        resources.ApplyResources(this.label5, "label5");
        this.label5.Name = "label5";
        // 
        // m_toolTip
        // 
        this.m_toolTip.AutoPopDelay = 5000;
        this.m_toolTip.InitialDelay = 350;
        this.m_toolTip.ReshowDelay = 100;
        this.m_toolTip.ShowAlways = true;
        // 
        // labelTips
        // 
        resources.ApplyResources(this.labelTips, "labelTips");
        this.labelTips.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
        this.labelTips.Name = "labelTips";
        this.labelTips.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // labelNews
        // 
        resources.ApplyResources(this.labelNews, "labelNews");
        this.labelNews.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(120)))), ((int)(((byte)(120)))));
        this.labelNews.Name = "labelNews";
        this.labelNews.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // pictureBox2
        // 
        this.pictureBox2.Image = global::RhinoSplash.Properties.Resources.Rhino_Title_Block;
        resources.ApplyResources(this.pictureBox2, "pictureBox2");
        this.pictureBox2.Name = "pictureBox2";
        this.pictureBox2.TabStop = false;
        // 
        // m_btnClose
        // 
        resources.ApplyResources(this.m_btnClose, "m_btnClose");
        this.m_btnClose.BackColor = System.Drawing.Color.Transparent;
        this.m_btnClose.BackgroundImage = global::RhinoSplash.Properties.Resources.CloseButton_Flat_Inactive;
        this.m_btnClose.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
        this.m_btnClose.FlatAppearance.BorderSize = 0;
        this.m_btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.WhiteSmoke;
        this.m_btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
        this.m_btnClose.Name = "m_btnClose";
        this.m_btnClose.TabStop = false;
        this.m_btnClose.UseVisualStyleBackColor = false;
        this.m_btnClose.Click += new System.EventHandler(this.m_btnClose_Click);
        this.m_btnClose.MouseEnter += new System.EventHandler(this.m_btnClose_MouseEnter);
        this.m_btnClose.MouseLeave += new System.EventHandler(this.m_btnClose_MouseLeave);
        // 
        // m_txtLicenseInfo
        // 
        resources.ApplyResources(this.m_txtLicenseInfo, "m_txtLicenseInfo");
        this.m_txtLicenseInfo.BackColor = System.Drawing.Color.WhiteSmoke;
        this.m_txtLicenseInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.m_txtLicenseInfo.ForeColor = System.Drawing.Color.DarkGray;
        this.m_txtLicenseInfo.Name = "m_txtLicenseInfo";
        this.m_txtLicenseInfo.ReadOnly = true;
        this.m_txtLicenseInfo.TabStop = false;
        this.m_txtLicenseInfo.MouseEnter += new System.EventHandler(this.m_txtLicenseInfo_MouseEnter);
        this.m_txtLicenseInfo.MouseLeave += new System.EventHandler(this.m_txtLicenseInfo_MouseLeave);
        // 
        // m_panel_UpdateAvailable
        // 
        resources.ApplyResources(this.m_panel_UpdateAvailable, "m_panel_UpdateAvailable");
        this.m_panel_UpdateAvailable.BackColor = System.Drawing.Color.Transparent;
        this.m_panel_UpdateAvailable.Name = "m_panel_UpdateAvailable";
        this.m_panel_UpdateAvailable.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // m_opening_thumbnail
        // 
        resources.ApplyResources(this.m_opening_thumbnail, "m_opening_thumbnail");
        this.m_opening_thumbnail.BackColor = System.Drawing.Color.White;
        this.m_opening_thumbnail.Filename = "";
        this.m_opening_thumbnail.Name = "m_opening_thumbnail";
        // 
        // m_TabPanel
        // 
        this.m_TabPanel.ActiveTab = RhinoSplash.Tabs.None;
        resources.ApplyResources(this.m_TabPanel, "m_TabPanel");
        this.m_TabPanel.BackColor = System.Drawing.Color.WhiteSmoke;
        this.m_TabPanel.Name = "m_TabPanel";
        this.m_TabPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        // 
        // m_TemplatePanel
        // 
        this.m_TemplatePanel.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.m_TemplatePanel, "m_TemplatePanel");
        this.m_TemplatePanel.Name = "m_TemplatePanel";
        // 
        // m_ThumbnailView
        // 
        this.m_ThumbnailView.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.m_ThumbnailView, "m_ThumbnailView");
        this.m_ThumbnailView.Name = "m_ThumbnailView";
        // 
        // m_LicensePanel
        // 
        resources.ApplyResources(this.m_LicensePanel, "m_LicensePanel");
        this.m_LicensePanel.BackColor = System.Drawing.Color.Transparent;
        this.m_LicensePanel.Name = "m_LicensePanel";
        this.m_LicensePanel.Subtitle = "from the license manager.\r\nPlease wait...";
        this.m_LicensePanel.Title = "Retrieving license";
        this.m_LicensePanel.TitleColor = System.Drawing.Color.Green;
        // 
        // m_RssTips
        // 
        resources.ApplyResources(this.m_RssTips, "m_RssTips");
        this.m_RssTips.Name = "m_RssTips";
        // 
        // m_RssNews
        // 
        resources.ApplyResources(this.m_RssNews, "m_RssNews");
        this.m_RssNews.Name = "m_RssNews";
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.WhiteSmoke;
        this.ControlBox = false;
        this.Controls.Add(this.m_panel_UpdateAvailable);
        this.Controls.Add(this.m_txtLicenseInfo);
        this.Controls.Add(this.pictureBox2);
        this.Controls.Add(this.m_btnClose);
        this.Controls.Add(this.WaitPanel);
        this.Controls.Add(this.m_TabPanel);
        this.Controls.Add(this.MainBodyPanel);
        this.Controls.Add(this.labelTips);
        this.Controls.Add(this.m_RssTips);
        this.Controls.Add(this.labelNews);
        this.Controls.Add(this.m_RssNews);
        this.Controls.Add(this.label_copyright);
        this.DoubleBuffered = true;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Name = "Splash";
        this.Opacity = 0D;
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.Deactivate += new System.EventHandler(this.Splash_Deactivate);
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Splash_FormClosed);
        this.Load += new System.EventHandler(this.Splash_Load);
        this.Shown += new System.EventHandler(this.Splash_Shown);
        this.Paint += new System.Windows.Forms.PaintEventHandler(this.Splash_Paint);
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Splash_KeyDown);
        this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
        this.MainBodyPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
        this.WaitPanel.ResumeLayout(false);
        this.WaitPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Marshals to the UI thread, initializes the license panel and repaints the form.
    /// </summary>
    public void InitializeLicensePane()
    {
      if (this.InvokeRequired)
      {
        this.Invoke((MethodInvoker)this.InitializeLicensePane);
        return;
      }
      m_LicensePanel.Init();
      this.Invalidate();
    }
    public void RefreshLicenseDetailsPane()
    {
      // Checked before marshaling to skip the Invoke once the text is final, and again on the UI
      // thread because another call may have completed it in between.
      if (m_bLicenseIsInitialized)
        return;
      Program.DebugTrace("View.Splash.RefreshLicenseDetailsPane() called");
      if (this.InvokeRequired)
      {
        Program.DebugTrace("View.Splash.RefreshLicenseDetailsPane() invoking self");
        this.Invoke((MethodInvoker)this.RefreshLicenseDetailsPane);
        return;
      }
      if (m_bLicenseIsInitialized)
      {
        Program.DebugTrace("View.Splash.RefreshLicenseDetailsPane() returning");
        return;
      }

      // Builds a text such as "Version 5 SR3 64-bit", then on a new line the full file version and
      // build date in parentheses, or "Developer Build" when Rhino reports no build date.
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append(Localization.LocalizeString("Version ",17));

      // The data I want is in the main module version info
      ProcessModule mo = Process.GetCurrentProcess().MainModule;
      FileVersionInfo version = FileVersionInfo.GetVersionInfo(mo.FileName);
      int nMajorVersion = version.FileMajorPart;
      sb.Append(nMajorVersion);

      int service_release = Rhino.RhinoApp.ExeServiceRelease;
      if (service_release > 0)
      {
        sb.Append(" SR");
        sb.Append(service_release.ToString());
      }
      if (System.Environment.Is64BitProcess)
      {
        sb.Append(" 64-bit");
      }
      else
      {
          sb.Append(" 32-bit");
      }
      sb.Append("\r\n(");
      DateTime buildDate = RhinoApp.BuildDate;
      if (buildDate == DateTime.MinValue)
      {
        sb.Append("Developer Build");
      }
      else
      {
        sb.Append(String.Format("{0}.{1}.{2}.{3}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart)).Append(", ");
        sb.Append(RhinoApp.BuildDate.ToShortDateString());
      }
      sb.Append(")");

      // append the serial number
      string serial_number = RhinoApp.SerialNumber;
      sb.Append("\r\n");
      // Without a serial number a waiting message is shown and the initialized flag stays false,
      // so the next paint tries again.
      if (string.IsNullOrEmpty(serial_number))
      {
        // serial number may not be present until XC has been run at least once after each boot
        sb.Append(Localization.LocalizeString("Retrieving license from License Manager...",37));
      }
      else
      {
        // Labels the license kind; both evaluation types share one label, and any installation
        // type not listed is labeled as a developer build.
        switch (RhinoApp.InstallationType)
        {
          case Installation.Beta:
            sb.Append(Localization.LocalizeString("Beta ",38));
            break;
          case Installation.BetaLab:
            sb.Append(Localization.LocalizeString("Beta Lab License ",39));
            break;
          case Installation.Commercial:
            sb.Append(Localization.LocalizeString("Commercial ",40));
            break;
          case Installation.Corporate:
            sb.Append(Localization.LocalizeString("Corporate ",41));
            break;
          case Installation.Educational:
            sb.Append(Localization.LocalizeString("Educational ",42));
            break;
          case Installation.EducationalLab:
            sb.Append(Localization.LocalizeString("Educational Lab License ",43));
            break;
          case Installation.Evaluation:
          case Installation.EvaluationTimed:
            sb.Append(Localization.LocalizeString("Evaluation ",44));
            break;
          case Installation.NotForResale:
            sb.Append(Localization.LocalizeString("Not For Resale ",45));
            break;
          case Installation.NotForResaleLab:
            sb.Append(Localization.LocalizeString("Not For Resale Lab ",46));
            break;
          default:
            sb.Append(Localization.LocalizeString("Developer Build ", 47));
            break;
        }
        sb.Append("\r\n");
        sb.Append(Localization.LocalizeString("SN: ",48)).Append(serial_number);
        m_bLicenseIsInitialized = true;
      }

      // add name and/or organization
      string strRegPath;
      // The name and organization come from the install key under the local machine hive, with the
      // 64-bit or 32-bit path chosen by the bitness of the running process.
      if (System.Environment.Is64BitProcess)
        strRegPath = @"Software\TelteRa\Rhinoceros\5.0x64\Install";
      else
        strRegPath = @"Software\TelteRa\Rhinoceros\5.0\Install";

      using Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegPath);
      if (key != null)
      {  
        string strUserName = Convert.ToString(key.GetValue("UserName"));
        string strUserOrganization = Convert.ToString(key.GetValue("UserOrganization"));
        bool bHasNameEntry = !String.IsNullOrEmpty(strUserName);
        bool bHasOrganizationEntry = !String.IsNullOrEmpty(strUserOrganization);
        // Writes "Name, Organization", or whichever of the two is present; if both are empty only
        // the line break is added.
        sb.Append("\r\n");
        if (bHasNameEntry)
        {
          sb.Append(strUserName);
        }
        if (bHasOrganizationEntry)
        {
          if (bHasNameEntry)
            sb.Append(", ");
          sb.Append(strUserOrganization);
        }
      }

      // Is this an expired evaluation license? The License tab is chosen for it once, not on every paint.
      if (!m_bLicenseTabForced && ((RhinoApp.InstallationType == Installation.Evaluation) || (RhinoApp.InstallationType == Installation.EvaluationTimed) || (RhinoApp.LicenseExpires == true)))
      {
        m_bLicenseTabForced = true;
        SetActiveTab(Tabs.License);
      }

      m_txtLicenseInfo.Text = sb.ToString();
      Program.DebugTrace("View.Splash.RefreshLicenseDetailsPane() returning");
    }

    /// <summary>
    /// Releasing mouse capture and sending a left-button press on the caption makes Windows move
    /// the borderless form as if its title bar had been dragged.
    /// </summary>
    private void DragForm(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        UnsafeNativeMethods.ReleaseCapture();

        UnsafeNativeMethods.SendMessage(this.Handle, UnsafeNativeMethods.WM_NCLBUTTONDOWN, (int)UnsafeNativeMethods.HT_CAPTION, 0);
      }
    }

    /// <summary>
    /// Swaps the close button's background image while the mouse is over it; MouseLeave restores
    /// the inactive image.
    /// </summary>
    private void m_btnClose_MouseEnter(object sender, EventArgs e)
    {
      m_btnClose.BackgroundImage = RhinoSplash.Properties.Resources.CloseButton_Flat;
    }

    private void m_btnClose_MouseLeave(object sender, EventArgs e)
    {
      m_btnClose.BackgroundImage = RhinoSplash.Properties.Resources.CloseButton_Flat_Inactive;
    }

  }
}
