using System;
using System.Linq;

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
        case "file-open": return FileOpen();
        case "file-save": return FileSave();
        case "autosave-recovery": return AutosaveRecovery(rest);
      }
      Console.Error.WriteLine("usage: Example.exe <subcommand> [arguments]; see README.md");
      return 2;
    }

    /// <summary>
    /// As a client of the update service would: connects, echoes, registers a product, prints its
    /// update status until an update is available (or a minute passed), then the service's log.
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
        foreach (var line in channel.GetEventLogs())
          Console.WriteLine("{0:s} {1} {2}", line.UtcDate, line.LogLevel, line.Message);
      }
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
