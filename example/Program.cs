using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Example
{
  /// <summary>Does the host's part for each hosted part or library, one subcommand each.</summary>
  static class Program
  {
    [STAThread]
    static int Main(string[] args)
    {
      string command = args.Length > 0 ? args[0] : string.Empty;
      string[] rest = args.Skip(1).ToArray();
      switch (command)
      {
        case "zoo": return Zoo(rest);
        case "updates": return Updates();
        case "export-xaml": return ExportXaml(rest);
        case "licenses": return Licenses();
        case "subnode": return SubNode();
        case "splash": return Splash(false, rest.FirstOrDefault());
        case "help": return Splash(true, null);
        case "update-log": return UpdateLog();
        case "file-open": return FileOpen();
        case "file-save": return FileSave();
        case "autosave-recovery": return AutosaveRecovery(rest);
        case "python": return Python();
        case "python-run": if (rest.Length > 0) return PythonRun(rest[0]); break;
        case "command": if (rest.Length > 0) return CommandLine(rest); break;
      }
      Console.Error.WriteLine("usage: Example.exe <subcommand> [arguments]; see README.md");
      return 2;
    }

    /// <summary>
    /// As a client of the update service would: connects, echoes, registers a product, prints its
    /// update status until an update is available (or a minute passed), logs a usage event and has
    /// the service upload the usage log, then prints the service's log and the uploaded events.
    /// </summary>
    static int Updates()
    {
      var product = new Guid("60515F84-8F7F-41da-801D-1C87E32F88F5");
      var version = new Version(5, 0, 0, 0);
      var culture = new System.Globalization.CultureInfo("en-US");
      using (var channel = new SolbeLor.ClientChannel())
      {
        channel.Create("localhost");
        channel.Echo("hello");
        Console.WriteLine("Service version {0}", channel.GetServiceVersion());
        var caller = SolbeLor.CallerId.ForCurrentUser();
        channel.RegisterProduct(caller, product, version, SolbeLor.Platform.Win64, SolbeLor.Edition.Release, culture, SolbeLor.StabilityLevel.Stable);
        string last = null;
        for (int i = 0; i < 120; i++)
        {
          var status = channel.GetUpdateStatus(caller, product, version, SolbeLor.Platform.Win64, SolbeLor.Edition.Release, culture, SolbeLor.StabilityLevel.Stable);
          string text = status.ToString();
          if (text != last)
            Console.WriteLine(text);
          last = text;
          if (status.IsUpdateAvailable)
            break;
          System.Threading.Thread.Sleep(500);
        }
        // The host's usage statistics: its installer registers its event source in the service's log.
        string source = Environment.Is64BitProcess ? "Rhino 5.0 (64-bit)" : "Rhino 5.0 (32-bit)";
        if (!System.Diagnostics.EventLog.SourceExists(source))
          System.Diagnostics.EventLog.CreateEventSource(source, "TelteRa");
        SolbeLor.Analytics.LogEvent("Launch", new Dictionary<string, object> { { "Name", "Example.exe" }, { "Version", version.ToString() } });
        DateTime asked = DateTime.UtcNow.AddSeconds(-1);
        channel.UploadAnalyticsLog(source);
        string uploaded = null;
        for (int i = 0; i < 60 && uploaded == null; i++)
        {
          System.Threading.Thread.Sleep(500);
          uploaded = channel.GetEventLogs().Where(l => l.UtcDate >= asked).Select(l => l.Message)
            .FirstOrDefault(m => m.Contains("analyticslog.zip") || m.Contains("skipping upload") || m.Contains("Exception"));
        }
        foreach (var line in channel.GetEventLogs())
          Console.WriteLine("{0:s} {1} {2}", line.UtcDate, line.LogLevel, line.Message);
        if (uploaded != null && uploaded.Contains("analyticslog.zip"))
        {
          const string url = "http://uploads.example/errorreporting/analyticslog.zip";
          Console.WriteLine("Usage log uploaded to {0}:", url);
          using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(new System.Net.WebClient().DownloadData(url))))
          using (var reader = new StreamReader(zip.Entries[0].Open()))
            Console.WriteLine(reader.ReadToEnd());
        }
      }
      return 0;
    }

    /// <summary>
    /// The host's part for a hosted plug-in assembly: creates the plug-in class and every command
    /// class, as the host does when it loads the assembly.
    /// </summary>
    static T LoadPlugIn<T>(Type inAssembly = null) where T : class
    {
      T plugin = null;
      Type[] types;
      try
      {
        types = (inAssembly ?? typeof(T)).Assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException ex)
      {
        types = ex.Types.Where(t => t != null).ToArray();   // the WPF types, where there is no WPF (Mono)
      }
      foreach (Type type in types)
      {
        try
        {
          if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            continue;
          if (typeof(T).IsAssignableFrom(type))
            plugin = (T)Activator.CreateInstance(type);
          else if (typeof(Rhino.Commands.Command).IsAssignableFrom(type))
            Activator.CreateInstance(type);
        }
        catch (TypeLoadException)
        {
          // a WPF type, where there is no WPF (Mono)
        }
      }
      return plugin;
    }

    /// <summary>
    /// export-xaml &lt;model.obj&gt; &lt;out.xaml&gt; [--batch [Name=Value …]] [--selected]: the host's Export
    /// with the document read from an OBJ file (o/v/vn/f lines; --selected: its first object is selected).
    /// </summary>
    static int ExportXaml(string[] args)
    {
      var plugin = LoadExportPlugIn();
      RMA.Rhino.MRhinoDoc doc = ReadObj(args[0]);
      RMA.Rhino.RhUtil.RhinoApp().m_active_doc = doc;
      var options = new RMA.Rhino.IRhinoFileWriteOptions();
      options.SetMode(RMA.Rhino.IRhinoFileWriteOptions.ModeFlag.BatchMode, args.Contains("--batch"));
      options.SetMode(RMA.Rhino.IRhinoFileWriteOptions.ModeFlag.SelectedMode, args.Contains("--selected"));
      if (args.Contains("--selected") && doc.m_objects.Count > 0)
        doc.m_objects[0].m_selected = true;
      if (args.Contains("--batch"))
        Rhino.RhinoApp.RunScript("-_Export " + string.Join(" ", args.Skip(2).Where(a => a.Contains("="))) + " _Enter", true);
      int rc = plugin.WriteFile(args[1], 0, ref doc, ref options);
      Console.WriteLine(rc == 1 ? "Exported " + args[1] : "Export failed");
      SaveProfile(plugin);
      return rc == 1 ? 0 : 1;
    }

    /// <summary>The export plug-in loaded as the host loads it: its options read from its profile.</summary>
    static export_xaml.export_xamlPlugIn LoadExportPlugIn()
    {
      var plugin = LoadPlugIn<export_xaml.export_xamlPlugIn>();
      plugin.OnLoadPlugIn();
      var profile = new RMA.Rhino.MRhinoProfileContext();
      plugin.LoadProfile(plugin.PlugInName(), ref profile);
      return plugin;
    }

    /// <summary>As the host does when the plug-in's work is done: its options kept in its profile.</summary>
    static void SaveProfile(RMA.Rhino.MRhinoPlugIn plugin)
    {
      var profile = new RMA.Rhino.MRhinoProfileContext();
      plugin.SaveProfile(plugin.PlugInName(), ref profile);
    }

    /// <summary>
    /// command &lt;macro…&gt;: the host's command line. The hosted plug-ins and their commands are
    /// loaded, the macro runs, and each further line of standard input goes to the waiting prompt
    /// (the end of the input cancels it); then the command's result is printed.
    /// </summary>
    static int CommandLine(string[] macro)
    {
      HostMainWindow();
      var export = LoadExportPlugIn();
      LoadPlugIn<RhinoDLR_Python.IronPythonPlugIn>();
      var input = new System.Threading.Thread(() =>
      {
        string line;
        while ((line = Console.ReadLine()) != null)
          Rhino.RhinoApp.SendKeystrokes(line, true);
        Rhino.RhinoApp.SendKeystrokes("_Cancel", true);
      }) { IsBackground = true };
      input.Start();
      bool ok = Rhino.RhinoApp.RunScript(string.Join(" ", macro.Select(w => w.Contains(' ') ? "\"" + w + "\"" : w)), true);
      Console.WriteLine();
      Console.WriteLine("{0}: {1}", macro[0], ok ? Rhino.RhinoApp.LastCommandResult.ToString() : "not run");
      SaveProfile(export);
      return ok ? 0 : 1;
    }

    static RMA.Rhino.MRhinoDoc ReadObj(string path)
    {
      var doc = new RMA.Rhino.MRhinoDoc();
      var points = new List<RMA.OpenNURBS.On3dPoint>();
      var normals = new List<RMA.OpenNURBS.On3dVector>();
      RMA.OpenNURBS.OnMesh mesh = null;
      var map = new Dictionary<string, int>();   // a corner's vertex and normal: its index in the mesh
      foreach (string line in File.ReadAllLines(path))
      {
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) continue;
        double[] n = w.Skip(1).Select(x => double.TryParse(x.Split('/')[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0).ToArray();
        if (w[0] == "o" || (w[0] == "f" && mesh == null))
        {
          mesh = new RMA.OpenNURBS.OnMesh();
          map.Clear();
          doc.AddObject(new RMA.Rhino.MRhinoObject(mesh, new RMA.OpenNURBS.On3dmObjectAttributes { m_name = w[0] == "o" && w.Length > 1 ? line.Trim().Substring(1).Trim() : null }));
        }
        else if (w[0] == "v") points.Add(new RMA.OpenNURBS.On3dPoint(n[0], n[1], n[2]));
        else if (w[0] == "vn") normals.Add(new RMA.OpenNURBS.On3dVector(n[0], n[1], n[2]));
        else if (w[0] == "f")
        {
          var face = new RMA.OpenNURBS.OnMeshFace();
          var corners = w.Skip(1).Take(4).Select(c => c.Split('/')).ToArray();
          for (int i = 0; i < 4; i++)
          {
            string[] c = corners[Math.Min(i, corners.Length - 1)];
            int v = int.Parse(c[0]) - 1;
            string corner = c[0] + "/" + (c.Length > 2 ? c[2] : string.Empty);
            if (!map.TryGetValue(corner, out int local))
            {
              local = map[corner] = mesh.m_V.Count;
              mesh.m_V.Add(points[v]);
              if (c.Length > 2 && c[2].Length > 0) mesh.m_N.Add(normals[int.Parse(c[2]) - 1]);
            }
            face.vi[i] = local;
          }
          mesh.m_F.Add(face);
        }
      }
      return doc;
    }

    /// <summary>The host's licence list as the stand-in holds it: one licence of each kind.</summary>
    static void FillHostLicenses()
    {
      Rhino.PlugIns.LicenseUtils.Licenses.Clear();
      Rhino.PlugIns.LicenseUtils.Licenses.AddRange(new[]
      {
        new Rhino.PlugIns.LicenseStatus { ProductId = Guid.NewGuid(), LicenseTitle = "Modeler 5.0", SerialNumber = "5-1111-2222", LicenseType = Rhino.PlugIns.LicenseType.Standalone, BuildType = Rhino.PlugIns.LicenseBuildType.Release },
        new Rhino.PlugIns.LicenseStatus { ProductId = Guid.NewGuid(), LicenseTitle = "Renderer 2.0", SerialNumber = "R2-3333", LicenseType = Rhino.PlugIns.LicenseType.NetworkLoanedOut, BuildType = Rhino.PlugIns.LicenseBuildType.Release },
        new Rhino.PlugIns.LicenseStatus { ProductId = Guid.NewGuid(), LicenseTitle = "Animator 1.0", SerialNumber = "A1-4444", LicenseType = Rhino.PlugIns.LicenseType.NetworkCheckedOut, CheckOutExpirationDate = DateTime.Today.AddDays(10), BuildType = Rhino.PlugIns.LicenseBuildType.Release },
        new Rhino.PlugIns.LicenseStatus { ProductId = Guid.NewGuid(), LicenseTitle = "Scripting Tools", SerialNumber = "S-5555", LicenseType = Rhino.PlugIns.LicenseType.Network, BuildType = Rhino.PlugIns.LicenseBuildType.Release },
      });
    }

    /// <summary>licenses: the host loads the plug-in and shows its Options page in a plain Options window.</summary>
    static int Licenses()
    {
      FillHostLicenses();
      var plugin = LoadPlugIn<Rhino.PlugIns.PlugIn>(typeof(LicenseOptions.LicenseOptionsPlugIn));
      Console.WriteLine("Load time: {0}", plugin.LoadTime);
      foreach (Rhino.UI.OptionsDialogPage page in plugin.CollectOptionsDialogPages())
      {
        Console.WriteLine("Options page: {0}", page.LocalPageTitle);
        var window = new Form { Text = "Options - " + page.LocalPageTitle, ClientSize = page.PageControl.Size };
        page.PageControl.Dock = DockStyle.Fill;
        window.Controls.Add(page.PageControl);
        Application.Run(window);
      }
      return 0;
    }

    /// <summary>subnode: a render-kit sub-node control in a window, its values set and read back through the native control.</summary>
    static int SubNode()
    {
      var window = new Form { Text = "Sub-node", ClientSize = new System.Drawing.Size(320, 60) };
      var control = new RhinoWindows.Forms.Controls.Render.SubNodeControl { Dock = DockStyle.Top, Height = 30 };
      window.Controls.Add(control);
      window.Shown += (s, e) =>
      {
        control.ChildSlotName = "Bump";
        control.ShowCheckBox = true;
        control.CheckBoxEnabled = true;
        control.IsChecked = true;
        control.AmountValue = 0.75;
        control.ParentInstanceList = new[] { Guid.NewGuid(), Guid.NewGuid() };
        Console.WriteLine("Slot {0}, checked {1}, amount {2}, varies {3}", control.ChildSlotName, control.IsChecked, control.AmountValue, control.Varies);
      };
      Application.Run(window);
      return 0;
    }

    /// <summary>python: the main window, the plug-in and its command, EditPythonScript run interactively.</summary>
    static int Python()
    {
      Form main = HostMainWindow();
      LoadPlugIn<RhinoDLR_Python.IronPythonPlugIn>();
      Rhino.Commands.Command.Find("EditPythonScript").Run(Rhino.RhinoDoc.ActiveDoc, Rhino.Commands.RunMode.Interactive);
      Application.Run(main);
      return 0;
    }

    /// <summary>python-run &lt;file.py&gt;: the plug-in and its command loaded, the script run as a macro runs it.</summary>
    static int PythonRun(string path)
    {
      LoadPlugIn<RhinoDLR_Python.IronPythonPlugIn>();
      bool ok = Rhino.RhinoApp.RunScript("-_EditPythonScript Debugging=Off \"" + Path.GetFullPath(path) + "\"", false);
      if (Application.OpenForms.Count > 0)
        Application.Run(Application.OpenForms[0]);   // the error window, until it is closed
      return ok ? 0 : 1;
    }

    /// <summary>The host's main window, its files and folders, as the stand-in host holds them.</summary>
    static Form HostMainWindow()
    {
      var main = new Form { Text = "Host", ClientSize = new System.Drawing.Size(900, 600) };
      main.Show();
      Rhino.RhinoApp.MainForm = main;
      string examples = Path.GetDirectoryName(typeof(Program).Assembly.Location);
      Rhino.ApplicationSettings.FileSettings.TemplateFolder = Path.Combine(examples, "templates");
      Rhino.ApplicationSettings.FileSettings.TemplateFile = Path.Combine(examples, "templates", "Small Objects - Millimeters.3dm");
      Rhino.ApplicationSettings.FileSettings.ExecutableFolder = Path.GetFullPath(Path.Combine(examples, "..", "..", "..", "stubs", "tools"));
      Rhino.ApplicationSettings.FileSettings.RecentFiles.Clear();
      Rhino.ApplicationSettings.FileSettings.RecentFiles.AddRange(Directory.GetFiles(Path.Combine(examples, "models"), "*.3dm"));
      return main;
    }

    /// <summary>
    /// splash [&lt;model&gt;]: the host's start-up with the skin (main window, a splash thread running
    /// ShowSplash, the progress calls, Initialized, HideSplash), then the model opened; help: ShowHelp.
    /// </summary>
    static int Splash(bool help, string model)
    {
      Form main = HostMainWindow();
      var skin = new RhinoSplash.RhinoSplashSkin();
      if (help)
      {
        Rhino.RhinoApp.RaiseInitialized();
        main.BeginInvoke((Action)(() => { skin.HostShowHelp(); main.Close(); }));
        Application.Run(main);
        return 0;
      }
      var splash = new System.Threading.Thread(() => { skin.HostShowSplash(); Console.WriteLine("ShowSplash returned"); });
      splash.SetApartmentState(System.Threading.ApartmentState.STA);
      splash.Start();
      var steps = new Action[]
      {
        () => skin.HostBeginLoadPlugIn("Example plug-in"),
        () => skin.HostLicenseCheckCompleted(),
        () => skin.HostEndLoadAtStartPlugIns(),
        () =>
        {
          Rhino.RhinoApp.RaiseInitialized();
          skin.HostHideSplash();
          Console.WriteLine("Host initialised");
          if (model != null)
            Rhino.RhinoApp.RunScript("_-Open \"" + model + "\"", false);
        },
      };
      int step = 0;
      var timer = new Timer { Interval = 1500 };
      timer.Tick += (s, e) =>
      {
        if (step < steps.Length)
          steps[step++]();
        else if (!splash.IsAlive)
        {
          timer.Stop();
          Console.Write(Rhino.RhinoApp.CommandHistory);
          main.Close();
        }
      };
      timer.Start();
      Application.Run(main);
      return 0;
    }

    /// <summary>update-log: the update service's log viewer, as the host's Options would open it.</summary>
    static int UpdateLog()
    {
      new RhinoSplash.OptionsLogForm().ShowDialog();
      return 0;
    }

    /// <summary>The host's Open command: its own model types, then the import plug-ins' types.</summary>
    static int FileOpen()
    {
      var dialog = new Rhino.WindowsAPI.RhinoFileOpenDialog { Title = "Open" };
      dialog.AddFileType("Rhino 3D Models (*.3dm)", "*.3dm");
      dialog.ReadFileTypesFromRegistry();
      var rc = dialog.ShowDialog();
      Console.WriteLine("{0} {1} filter {2}", rc, dialog.FileName, dialog.SelectedFileTypeIndex);
      return 0;
    }

    /// <summary>The host's Save As command: model versions and export plug-in types, with the save options.</summary>
    static int FileSave()
    {
      var dialog = new Rhino.WindowsAPI.RhinoFileSaveDialog { Title = "Save As", DefaultFileName = "Untitled" };
      dialog.ReadFileTypesFromRegistry();
      var rc = dialog.ShowDialog();
      Console.WriteLine("{0} {1} filter {2} SaveSmall={3} SaveGeometryOnly={4} SaveTextures={5}", rc, dialog.FileName,
        dialog.SelectedFileTypeIndex, dialog.SaveSmall, dialog.SaveGeometryOnly, dialog.SaveTextures);
      return 0;
    }

    /// <summary>autosave-recovery &lt;original&gt; &lt;autosave&gt; [&lt;emergency&gt;]: the host's start after a crash.</summary>
    static int AutosaveRecovery(string[] args)
    {
      var recovery = args.Length > 2
        ? new Rhino.WindowsAPI.AutosaveRecovery(args[0], args[1], args[2])
        : new Rhino.WindowsAPI.AutosaveRecovery(args[0], args[1]);
      string[] files = recovery.PromptForFilesToRecover();
      Console.WriteLine(files == null ? "(nothing to open)" : string.Join(Environment.NewLine, files));
      return 0;
    }

    /// <summary>zoo install &lt;installer arguments…&gt; | installed &lt;productId&gt; &lt;buildType&gt; | uninstall &lt;productId&gt;</summary>
    static int Zoo(string[] args)
    {
      string[] rest = args.Skip(1).ToArray();
      int result;
      switch (args.Length > 0 ? args[0] : string.Empty)
      {
        case "install": result = ZooCommon.ZooLicenseInstaller.InstallLicense(rest); break;
        case "installed": result = ZooCommon.ZooLicenseInstaller.IsInstalled(rest[0], rest[1]); break;
        case "uninstall": result = ZooCommon.ZooLicenseInstaller.UninstallLicense(rest[0]); break;
        default: Console.Error.WriteLine("usage: zoo install|installed|uninstall …"); return 2;
      }
      Console.WriteLine(result);
      return 0;
    }
  }
}
