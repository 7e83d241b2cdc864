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
      }
      Console.Error.WriteLine("usage: Example.exe <subcommand> [arguments]; see README.md");
      return 2;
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
