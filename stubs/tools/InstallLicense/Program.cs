// Stand-in of the licence validator (InstallLicense.exe), which asks the licence server: there is
// none here, so every request is refused (exit code 1). The request is recorded in
// $STUB_TOOLS_LOG (default: stub-tools.log in the temp folder).
using System;
using System.IO;

static class Program
{
  static int Main(string[] args)
  {
    string log = Environment.GetEnvironmentVariable("STUB_TOOLS_LOG") ?? Path.Combine(Path.GetTempPath(), "stub-tools.log");
    File.AppendAllText(log, "InstallLicense " + string.Join(" ", args) + " refused" + Environment.NewLine);
    Console.Error.WriteLine("InstallLicense stand-in: the licence server refused the request");
    return 1;
  }
}
