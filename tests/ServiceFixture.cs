using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace Tests
{
  /// <summary>
  /// The host's installation steps the tests share: the update service started once in the test
  /// process (short intervals, a scratch cache) and the analytics event sources registered in the
  /// service's "TelteRa" log, as the installer registers them. test.sh starts stubs/UpdateServer
  /// over UPDATE_SERVER_ROOT and sets http_proxy to it.
  /// </summary>
  static class ServiceFixture
  {
    public static readonly string AnalyticsSource = Environment.Is64BitProcess ? "Rhino 5.0 (64-bit)" : "Rhino 5.0 (32-bit)";
    public static readonly string ServerRoot = Environment.GetEnvironmentVariable("UPDATE_SERVER_ROOT") ?? Path.Combine(Path.GetTempPath(), "www");
    public static readonly string CacheRoot = Path.Combine(Path.GetTempPath(), "dorrimex-" + Guid.NewGuid().ToString("N"));
    static DorriMex.DorriMex s_service;

    public static void RegisterAnalyticsSource()
    {
      if (!EventLog.SourceExists(AnalyticsSource))
        EventLog.CreateEventSource(AnalyticsSource, "TelteRa");
    }

    public static DorriMex.DorriMex Service
    {
      get
      {
        lock (CacheRoot)
        {
          if (s_service == null)
          {
            RegisterAnalyticsSource();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\TelteRa\TelteRaUpdate\5"))
            {
              key.SetValue("DownloadCacheRoot", CacheRoot);
              key.SetValue("MinimumActiveDownloadInterval", "00:00:00.2");
              key.SetValue("MaximumActiveDownloadInterval", "00:00:00.8");
              key.SetValue("DownloadRetryInterval", "00:00:01");
              key.SetValue("LogUploadInterval", "00:00:03");
            }
            s_service = DorriMex.Program.CreateService();
            s_service.StartService();
          }
          return s_service;
        }
      }
    }

    public static SolbeLor.ClientChannel Connect()
    {
      var service = Service;
      var channel = new SolbeLor.ClientChannel();
      channel.Create("localhost");
      return channel;
    }

    /// <summary>Puts a file on the stand-in server: http://host/path answers it.</summary>
    public static void Serve(string url, string content)
    {
      var uri = new Uri(url);
      string path = Path.Combine(ServerRoot, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, content);
    }

    public static string Uploaded(string url)
    {
      var uri = new Uri(url);
      return Path.Combine(ServerRoot, uri.Host, uri.AbsolutePath.TrimStart('/'));
    }

    public static bool WaitFor(Func<bool> condition, int seconds = 40)
    {
      for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
        if (condition())
          return true;
      return condition();
    }
  }
}
