// Stand-in of the Windows installer (msiexec.exe): installs nothing; it records the request, one
// line per call, in $STUB_TOOLS_LOG (default: stub-tools.log in the temp folder).
using System;
using System.IO;

static class Program
{
  static int Main(string[] args)
  {
    string log = Environment.GetEnvironmentVariable("STUB_TOOLS_LOG") ?? Path.Combine(Path.GetTempPath(), "stub-tools.log");
    File.AppendAllText(log, "msiexec " + string.Join(" ", args) + Environment.NewLine);
    Console.WriteLine("msiexec stand-in: recorded " + string.Join(" ", args));
    return 0;
  }
}
