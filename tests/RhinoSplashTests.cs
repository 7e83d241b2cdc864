/*
 * Drives the splash screen behind RhinoSplashSkin through its host calls and checks what a user
 * would see on it. NewHost resets the shared host state before each fact: the initialised flag, a
 * privacy registry value, the template and recent files, the main form and the cursor. StartSplash
 * runs HostShowSplash on its own STA thread, and Pump keeps the test thread's message loop turning
 * while it polls a condition. The splash's controls are found by name, and SplashController's
 * members are reached by name through reflection. The static constructor serves one news feed
 * through ServiceFixture, so every fact sees the same single news item.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Rhino.ApplicationSettings;
using RhinoSplash;
using Xunit;

namespace Tests
{
  public class RhinoSplashTests
  {
    /// <summary>
    /// One unique folder under the temp path for the whole class, so separate runs never share
    /// template or model files.
    /// </summary>
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "splash-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Looked up by name; its RhinoIsInitialized property and SetActiveTab method are used with a
    /// null target, so both are static.
    /// </summary>
    static readonly Type Controller = typeof(RhinoSplashSkin).Assembly.GetType("RhinoSplash.SplashController");

    /// <summary>The host's state at a new start: its files and folders, a main window, the pointer off the splash.</summary>
    static Form NewHost()
    {
      // An earlier fact's RaiseInitialized leaves this static flag true, so it is cleared to make
      // the splash see a host that is still starting.
      Controller.GetProperty("RhinoIsInitialized").SetValue(null, false);
      // CreateSubKey opens the key, or creates it when missing, under the current user before the
      // value is written.
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\McNeel\Rhinoceros\5.0\Global Options\Privacy"))
        key.SetValue("RhinoSplash.UsageStatsEnabledDialog Shown", "yes");
      Directory.CreateDirectory(Path.Combine(Folder, "templates"));
      foreach (string name in new[] { "Small.3dm", "Large.3dm", "model.3dm" })
        File.WriteAllText(Path.Combine(Folder, name == "model.3dm" ? name : Path.Combine("templates", name)), name);
      FileSettings.TemplateFolder = Path.Combine(Folder, "templates");
      // Small.3dm is the default template, so the first fact picks Large to show that the queued
      // command follows the user's choice.
      FileSettings.TemplateFile = Path.Combine(Folder, "templates", "Small.3dm");
      FileSettings.RecentFiles.Clear();
      FileSettings.RecentFiles.Add(Path.Combine(Folder, "model.3dm"));
      var main = new Form { Text = "Host" };
      main.Show();
      Rhino.RhinoApp.MainForm = main;
      Cursor.Position = new Point(0, 0);
      return main;
    }

    /// <summary>Runs the host's message loop until the condition holds.</summary>
    static bool Pump(Func<bool> condition, int seconds = 20)
    {
      // DoEvents runs before each check, so even a condition already true gets one pass of
      // messages; after the timeout (20 s by default) the result is false, and callers wrap it in
      // Assert.True. With () => false and 1 second, it just pumps messages for a second.
      for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(20))
      {
        Application.DoEvents();
        if (condition())
          return true;
      }
      return false;
    }

    static Form Splash()
    {
      // Only a visible form whose type is named Splash counts, so once the splash is hidden or
      // closed this returns null.
      return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "Splash" && f.Visible);
    }

    static T Find<T>(Control root, string name) where T : Control
    {
      // Searches child controls at every depth; First throws when no control has the name, which
      // fails the fact at that point.
      return (T)root.Controls.Find(name, true).First();
    }

    /// <summary>A user's click, on the control's own thread.</summary>
    static void Click(Control control, string method = "OnClick", EventArgs args = null)
    {
      // Invoke runs the call on the thread that owns the control's handle, here the splash thread.
      // The protected handler overload is picked by the runtime type of args, so
      // LinkLabelLinkClickedEventArgs selects OnLinkClicked(LinkLabelLinkClickedEventArgs). A null
      // args becomes EventArgs.Empty for both the lookup and the call.
      control.Invoke((Action)(() => control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { (args ?? EventArgs.Empty).GetType() }, null)
        .Invoke(control, new object[] { args ?? EventArgs.Empty })));
    }

    /// <summary>
    /// The host's splash thread; returns once the splash has loaded (a tab is chosen at the end of its
    /// Load) and its window belongs to that thread: Mono runs Load inside the window's creation and
    /// only then lets InvokeRequired send the host's calls to the splash thread.
    /// </summary>
    static Thread StartSplash(RhinoSplashSkin skin)
    {
      // A background thread does not keep the test process alive if the splash never closes;
      // Windows Forms needs the STA apartment set before Start.
      var thread = new Thread(skin.HostShowSplash) { IsBackground = true };
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      // All three must hold together: a visible splash, InvokeRequired true when read from this
      // thread, and one of the three named panels shown.
      Assert.True(Pump(() => Splash() != null && Splash().InvokeRequired &&
        new[] { "m_LicensePanel", "m_TemplatePanel", "m_ThumbnailView" }.Any(n => Find<Control>(Splash(), n).Visible)));
      return thread;
    }

    /// <summary>The news feed on the update-server stand-in, reached through the service's DownloadFile.</summary>
    static RhinoSplashTests()
    {
      // The feed address is escaped twice and appended to the bits_cache path.
      string news = "http://store.vendor.example/bits_cache/" + Uri.EscapeDataString(Uri.EscapeDataString("http://blog.product.example/feeds/posts/default"));
      // A single item; the first fact expects the news link's text to end with this title.
      ServiceFixture.Serve(news, "<rss version=\"2.0\"><channel><title>News</title><link>http://blog.product.example/</link><description>d</description>" +
        "<item><title>Version 5.1 released</title><link>http://blog.product.example/51</link></item></channel></rss>");
    }

    [Fact]
    public void StartUpShowsProgressQueuesATemplateAndFadesOutOnceInitialised()
    {
      var service = ServiceFixture.Service;
      using (Form main = NewHost())
      {
        var skin = new RhinoSplashSkin();
        Thread splashThread = StartSplash(skin);
        Form splash = Splash();

        skin.HostBeginLoadPlugIn("Render Tools");
        Assert.Equal("Rhino is loading plug-in: Render Tools", Find<Label>(splash, "labelRhinoIsStarting").Text);
        // Single asserts the news panel holds exactly one link, built from the feed's one item.
        Control link = Find<Control>(splash, "m_RssNews").Controls.Cast<Control>().Single();
        Assert.EndsWith("Version 5.1 released", (string)link.GetType().GetProperty("LinkText").GetValue(link));

        // The user starts a model from a template before the host is ready: it waits.
        Assert.False((bool)Controller.GetProperty("RhinoIsInitialized").GetValue(null));
        Click(Find<Label>(splash, "NewTab"));
        LinkLabel large = Find<Control>(splash, "TemplateList").Controls.OfType<LinkLabel>().First(l => l.Text.Contains("Large"));
        // The link click is raised with the label's first link as its argument, as a real click
        // would be.
        Click(large, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(large.Links[0]));
        // A second of pumping gives the click time to act; the command must still be missing
        // because the host is not yet initialised.
        Pump(() => false, 1);
        Assert.DoesNotContain("Large.3dm", Rhino.RhinoApp.CommandHistory);

        // Licence check first, then the end of start-up plug-ins; only after both does the status
        // label move on.
        skin.HostLicenseCheckCompleted();
        skin.HostEndLoadAtStartPlugIns();
        Assert.Equal("Preparing Viewports...", Find<Label>(splash, "labelRhinoIsStarting").Text);
        // Initialised is raised before HideSplash; after both the splash thread ends and the
        // waiting template runs as a _-New command with its quoted full path.
        Rhino.RhinoApp.RaiseInitialized();
        skin.HostHideSplash();
        Assert.True(Pump(() => !splashThread.IsAlive), "ShowSplash returned");
        Assert.Contains("_-New \"" + Path.Combine(Folder, "templates", "Large.3dm") + "\"", Rhino.RhinoApp.CommandHistory);
        // A tab asked for once the splash is gone (the licence panel's Evaluate) is let go.
        Controller.GetMethod("SetActiveTab").Invoke(null, new[] { Enum.Parse(Controller.Assembly.GetType("RhinoSplash.Tabs"), "New") });
      }
    }

    [Fact]
    public void HelpShowsTheSplashModallyWithTheLicenceStateAndRefusedLicenceCalls()
    {
      // The history length here lets Substring below check only lines added during this fact.
      int start = Rhino.RhinoApp.CommandHistory.Length;
      // The path where launched tools are recorded; if the variable is unset, File.Exists(null) is
      // false and the wait below fails after 10 seconds.
      string browser = Environment.GetEnvironmentVariable("STUB_TOOLS_LOG");
      using (Form main = NewHost())
      {
        var skin = new RhinoSplashSkin();
        // Raised before HostShowHelp, so the splash opens as help on an already initialised host.
        Rhino.RhinoApp.RaiseInitialized();
        string title = null;
        bool clockVisible = false;
        // WhileShown runs the action once a form named Splash appears, while the last delegate
        // shows it; title and clockVisible are copied out to be checked after the dialog closes.
        Ui.WhileShown(f => f.GetType().Name == "Splash", splash =>
        {
          Control licence = Find<Control>(splash, "m_LicensePanel");
          Assert.True(licence.Visible);   // an evaluation opens on the License tab
          title = Find<Label>(licence, "labelTitle").Text;
          clockVisible = Find<Control>(licence, "clock1").Visible;
          Find<Button>(licence, "btnEnterLicense").PerformClick();
          // Entering a licence and using the Zoo are both refused, so the title read before them
          // must be unchanged.
          Find<Button>(licence, "btnUseTheZoo").PerformClick();
          Assert.Equal(title, Find<Label>(licence, "labelTitle").Text);
          Find<Button>(licence, "btnILoveRhino").PerformClick();   // Buy a License: the browser
          // Closing the splash ends the modal HostShowHelp call, which lets WhileShown return.
          Find<Button>(splash, "m_btnClose").PerformClick();
        }, () => { skin.HostShowHelp(); return 0; });
        Assert.Equal("25 saves left", title);
        Assert.True(clockVisible);
        // The refusal is looked for only in history written during this fact.
        Assert.Contains("Licence server refused the licence request", Rhino.RhinoApp.CommandHistory.Substring(start));
        Assert.True(ServiceFixture.WaitFor(() => File.Exists(browser) && File.ReadAllText(browser).Contains("IExplore http://www.vendor-store.example/sales"), 10));
      }
    }

    [Fact]
    public void DownloadedUpdateSlidesInAndItsButtonRunsTheInstaller()
    {
      Guid product = new Guid("60515F84-8F7F-41da-801D-1C87E32F88F5");
      // Built from the same product, edition, platform, locale and stability passed to
      // RegisterProduct below, so the service fetches this feed.
      string feed = "http://store.vendor.example/updates/" + product + "/evaluation/win64/en-us/stable/feed.xml";
      ServiceFixture.Serve(feed, "<ProductVersionDescription><Version>99.0.0.0</Version><DownloadUrl>http://downloads.example/99/setup.msi</DownloadUrl></ProductVersionDescription>");
      ServiceFixture.Serve("http://downloads.example/99/setup.msi", "installer");
      var caller = SolbeLor.CallerId.ForCurrentUser();
      var locale = new System.Globalization.CultureInfo(1033);
      using (var channel = ServiceFixture.Connect())
      {
        channel.RegisterProduct(caller, product, new Version(0, 0, 0, 0), SolbeLor.Platform.Win64, SolbeLor.Edition.Evaluation, locale, SolbeLor.StabilityLevel.Stable);
        // The splash starts only after the service has reported the update, so the panel's wait
        // below does not race the download.
        Assert.True(ServiceFixture.WaitFor(() => channel.GetUpdateStatus(caller, product, new Version(0, 0, 0, 0), SolbeLor.Platform.Win64,
          SolbeLor.Edition.Evaluation, locale, SolbeLor.StabilityLevel.Stable).IsUpdateAvailable));
      }
      // Falls back to stub-tools.log in the temp folder when the variable is unset.
      string log = Environment.GetEnvironmentVariable("STUB_TOOLS_LOG") ?? Path.Combine(Path.GetTempPath(), "stub-tools.log");
      using (Form main = NewHost())
      {
        var skin = new RhinoSplashSkin();
        Thread splashThread = StartSplash(skin);
        Form splash = Splash();
        // The update panel is waited for only after the licence check completes.
        skin.HostLicenseCheckCompleted();
        Control panel = Find<Control>(splash, "m_panel_UpdateAvailable");
        Assert.True(Pump(() => panel.Visible));
        Click(Find<Button>(panel, "UpdateAvailableButton"));
        Assert.True(Pump(() => File.Exists(log) && File.ReadAllText(log).Contains("setup.msi")));
        // The installer runs from the cache as CacheRoot, the product in N format, the version,
        // then the file name, with the /qb switch.
        Assert.Contains("msiexec /i " + Path.Combine(ServiceFixture.CacheRoot, product.ToString("N"), "99.0.0.0", "setup.msi") + " /qb", File.ReadAllText(log));
        // Only RaiseInitialized is called here, with no HostHideSplash, and the splash thread is
        // still expected to end.
        Rhino.RhinoApp.RaiseInitialized();
        Assert.True(Pump(() => !splashThread.IsAlive));
      }
    }

    [Fact]
    public void LogViewerListsTheServiceLinesUpToTheChosenLevel()
    {
      using (var channel = ServiceFixture.Connect())   // a Debug line, beside the Success line of the start
        channel.RegisterProduct(SolbeLor.CallerId.ForCurrentUser(), Guid.NewGuid(), new Version(1, 0), SolbeLor.Platform.Win64,
          SolbeLor.Edition.Release, new System.Globalization.CultureInfo(1033), SolbeLor.StabilityLevel.Stable);
      using (var form = new OptionsLogForm())
      {
        form.Show();
        // An always-true predicate takes the first combo box, which is the level chooser.
        ComboBox level = Ui.Find<ComboBox>(form, c => true);
        DataGridView grid = Ui.Find<DataGridView>(form, g => true);
        // Column 1 of each row, skipping the new-row placeholder, holds the entry's LogLevel.
        Func<SolbeLor.LogLevel[]> levels = () => grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (SolbeLor.LogLevel)r.Cells[1].Value).ToArray();
        // Information is not offered as a choice.
        Assert.DoesNotContain("Information", level.Items.Cast<string>());
        level.SelectedItem = "Debug";
        Assert.Contains(SolbeLor.LogLevel.Debug, levels());
        Assert.Contains(SolbeLor.LogLevel.Success, levels());
        level.SelectedItem = "Success";
        Assert.Contains(SolbeLor.LogLevel.Success, levels());
        // After choosing Success, every listed level must compare at or below Success in the
        // enum's order.
        Assert.All(levels(), l => Assert.True(l <= SolbeLor.LogLevel.Success));
        // Column 2 holds the message; the service's start line stays listed at the Success level.
        Assert.Contains("Service Starting", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value as string));
      }
    }

    [Fact]
    public void ShowExceptionShowsTheErrorAndLogsIt()
    {
      // The source is registered first, so its log can be found by source name on the local
      // machine (".") below.
      ServiceFixture.RegisterAnalyticsSource();
      string text = null;
      Ui.WhileShown(f => f.GetType().Name.Contains("MessageBox"), box =>
      {
        // Gathers the text of every control in the box plus its caption, so the title is found
        // wherever it is shown.
        text = string.Join("\n", Ui.All(box).Select(c => c.Text)) + box.Text;
        box.Close();
      }, () => { RhinoSplashSkin.ShowException(new InvalidOperationException("splash broke"), "while testing"); return 0; });
      Assert.Contains("Splash Error", text ?? "");
      var log = new System.Diagnostics.EventLog(System.Diagnostics.EventLog.LogNameFromSourceName(ServiceFixture.AnalyticsSource, "."));
      Assert.Contains(log.Entries.Cast<System.Diagnostics.EventLogEntry>(), e => e.Message.Contains("splash broke") && e.Message.Contains("SplashException"));
    }
  }
}
