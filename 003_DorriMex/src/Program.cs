using System;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using SolbeLor;

[assembly: AssemblyVersion("5.1.0.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace DorriMex
{
  static class Program
  {
    /// <summary>The service's event source, registered in the "TelteRa" log.</summary>
    public const string EventLogSource = "TelteRaUpdate";
    public static readonly Version TelteRaUpdateVersion = typeof(Program).Assembly.GetName().Version;
    public static readonly Settings Settings = new Settings();
    /// <summary>The running service, for ClientService.</summary>
    public static DorriMex Service;

    /// <summary>The download manager over the settings' cache folder, then the service that copies it.</summary>
    internal static DorriMex CreateService()
    {
      Globals.DownloadManager = new DownloadManager(Settings.DownloadCacheRoot);
      Service = new DorriMex();
      return Service;
    }

    /// <summary>
    /// Runs the service under the service control manager (or mono-service); with --console it
    /// runs in the foreground until Enter or Ctrl+C.
    /// </summary>
    static void Main(string[] args)
    {
      CreateService();
      if (!args.Contains("--console"))
      {
        ServiceBase.Run(new ServiceBase[] { Service });
        return;
      }
      Service.StartService();
      Console.WriteLine("Service running; press Enter to stop.");
      var stop = new ManualResetEvent(false);
      new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
      Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
      stop.WaitOne();
      Service.Stop();
    }
  }

  static class Globals
  {
    /// <summary>Set before the service is created: DorriMex copies it when constructed.</summary>
    public static IDownloadManager DownloadManager;
  }

  /// <summary>
  /// The service's settings, kept in HKLM\Software\TelteRa\TelteRaUpdate\5 (TimeSpan values as
  /// text), with defaults for what is not set.
  /// </summary>
  class Settings
  {
    const string KeyPath = @"Software\TelteRa\TelteRaUpdate\5";

    public Settings()
    {
      Registry.LocalMachine.CreateSubKey(KeyPath).Close();
    }

    string Get(string name, string defaultValue)
    {
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath))
      {
        string value = key == null ? null : key.GetValue(name) as string;
        return string.IsNullOrEmpty(value) ? defaultValue : value;
      }
    }

    void Set(string name, string value)
    {
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath))
        key.SetValue(name, value);
    }

    TimeSpan GetTime(string name, TimeSpan defaultValue)
    {
      TimeSpan value;
      return TimeSpan.TryParse(Get(name, null), out value) ? value : defaultValue;
    }

    public TimeSpan MinimumActiveDownloadInterval { get { return GetTime("MinimumActiveDownloadInterval", TimeSpan.FromSeconds(5)); } }
    public TimeSpan MaximumActiveDownloadInterval { get { return GetTime("MaximumActiveDownloadInterval", TimeSpan.FromMinutes(30)); } }
    public TimeSpan DownloadRetryInterval { get { return GetTime("DownloadRetryInterval", TimeSpan.FromMinutes(10)); } }
    public TimeSpan LogUploadInterval { get { return GetTime("LogUploadInterval", TimeSpan.FromDays(1)); } }

    /// <summary>How long a downloaded feed stays current; set by clients through SetCacheExpirationTime.</summary>
    public TimeSpan CacheExpiration
    {
      get { return GetTime("CacheExpiration", TimeSpan.FromDays(1)); }
      set { Set("CacheExpiration", value.ToString()); }
    }

    public TimeSpan GetCacheExpiration(StabilityLevel stabilityLevel)
    {
      return CacheExpiration;
    }

    /// <summary>The host of the product feeds; set by clients through SetAppStoreHostname.</summary>
    public string AppStoreHostname
    {
      get { return Get("AppStoreHostname", "store.vendor.example"); }
      set { Set("AppStoreHostname", value); }
    }

    public string DownloadCacheRoot
    {
      get
      {
        return Get("DownloadCacheRoot", System.IO.Path.Combine(
          Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TelteRa", "TelteRaUpdate", "5", "cache"));
      }
    }
  }

  class TelteRaUpdateException : Exception
  {
    public TelteRaUpdateException(string message) : base(message)
    {
    }
  }
}
