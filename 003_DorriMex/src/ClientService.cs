/*
 * Implements the operations clients call over WCF: registering products, reporting update status,
 * fetching cached files, changing settings and starting log uploads. Most methods pass straight on
 * to Program.Settings, Program.Service or Globals.DownloadManager. GetUpdateStatus reads the
 * download state of a product's feed, parses the feed, then reads the state of the installer the
 * feed names, reporting an update only when both have been downloaded. DownloadFile is the one
 * call that blocks, polling the download manager for up to a minute.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SolbeLor;

namespace DorriMex
{
  /// <summary>
  /// The WCF service the clients reach. WCF makes one instance per session, so all state lives in
  /// the running service, Program.Settings, ProductCollection and Globals.DownloadManager. Calls
  /// run on WCF's threads, whatever thread opened the host.
  /// </summary>
  [System.ServiceModel.ServiceBehavior(UseSynchronizationContext = false)]
  public class ClientService : IClientService
  {
    public string Echo(string message)
    {
      return message;
    }

    /// <summary>
    /// The Product built here is not registered; it only derives the feed URL and local paths from
    /// the call's arguments.
    /// </summary>
    static Product MakeProduct(Guid productID, Version installedVersion, Platform platform, Edition edition, CultureInfo localeID, StabilityLevel stabilityLevel)
    {
      return new Product
      {
        ProductId = productID, InstalledVersion = installedVersion, Platform = platform,
        Edition = edition, Locale = localeID, StabilityLevel = stabilityLevel
      };
    }

    public void RegisterProduct(CallerId userId, Guid productID, Version installedVersion, Platform platform, Edition edition, CultureInfo LocaleID, StabilityLevel stabilityLevel)
    {
      Log.CallerId = userId;
      // The product is added to ProductCollection before the download loop is started.
      ProductCollection.Register(MakeProduct(productID, installedVersion, platform, edition, LocaleID, stabilityLevel));
      Log.Debug("Registered product {0} {1}", productID, installedVersion);
      Program.Service.StartDownloadLoop();
    }

    public ProductUpdateStatus GetUpdateStatus(CallerId userId, Guid ProductID, Version installedVersion, Platform platform, Edition edition, CultureInfo LocaleID, StabilityLevel stabilityLevel)
    {
      Product product = MakeProduct(ProductID, installedVersion, platform, edition, LocaleID, stabilityLevel);
      IDownloadManager manager = Globals.DownloadManager;
      // Each early return below hands back this status, with no update flagged and only the fields
      // filled so far.
      var status = new ProductUpdateStatus { ProductID = ProductID, LastCheckUri = new Uri(product.UpdateUrl), LastCheckResult = "NotChecked" };
      DownloadState feed = manager.GetDownloadState(product.UpdateUrl, product.LocalFilePath);
      if (feed == null)
        return status;
      // DateLastUpated holds local time, so it is converted to UTC before it leaves the service.
      status.LastCheckDate = feed.DateLastUpated.ToUniversalTime();
      status.LastCheckResult = feed.DownloadStatus.ToString();
      if (feed.DownloadStatus != DownloadStatus.Downloaded)
        return status;

      ProductVersionDescription version = ProductVersionDescription.Load(feed.LocalPath);
      // With 5.1.0 installed: a feed naming 5.1.0 gives nothing, 5.0.3 gives nothing unless
      // Rollback is set, in which case it is offered as a downgrade, and 5.2.0 is offered.
      if (version == null || version.Version == installedVersion || (version.Version < installedVersion && !version.Rollback))
        return status;
      DownloadState installer = manager.GetDownloadState(version.DownloadUrl, product.InstallerPath(version));
      if (installer == null)
        return status;
      if (installer.DownloadStatus == DownloadStatus.Downloaded)
      {
        status.IsUpdateAvailable = true;
        status.AvailableVersion = version.Version;
        status.InstallerPath = installer.LocalPath;
      }
      else if (installer.DownloadStatus == DownloadStatus.InTransit || installer.DownloadStatus == DownloadStatus.WaitingToRetry)
      {
        status.IsUpdateDownloading = true;
        status.DownloadingVersion = version.Version;
        status.DownloadPercentComplete = installer.PercentComplete;
      }
      return status;
    }

    /// <summary>
    /// The path of a local copy of remoteUrl, downloaded again once older than cacheExpiration;
    /// waits up to a minute for a download, and returns null when there is no copy.
    /// </summary>
    public string DownloadFile(string remoteUrl, TimeSpan cacheExpiration)
    {
      IDownloadManager manager = Globals.DownloadManager;
      string name;
      // The file name is the 32-character lowercase hex MD5 of the URL, so the same URL always
      // maps to the same cache file whatever characters it contains.
      using (var md5 = MD5.Create())
        name = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(remoteUrl)).Select(b => b.ToString("x2")));
      string localPath = Path.Combine(manager.DownloadCacheRoot, "files", name);

      DownloadState state = manager.GetDownloadState(remoteUrl, localPath);
      // && binds tighter than ||, so a download starts when there is no state, the state is stale,
      // or its status is neither Downloaded nor InTransit.
      if (state == null || state.IsStale(cacheExpiration) || state.DownloadStatus != DownloadStatus.Downloaded && state.DownloadStatus != DownloadStatus.InTransit)
        manager.BeginDownload(remoteUrl, localPath, 5, Program.Settings.DownloadRetryInterval, false);
      // 600 polls of 100 ms make the one-minute limit; the loop ends early once the download
      // leaves InTransit.
      for (int i = 0; i < 600; i++)
      {
        state = manager.GetDownloadState(remoteUrl, localPath);
        if (state == null || state.DownloadStatus != DownloadStatus.InTransit)
          break;
        Thread.Sleep(100);
      }
      // Transfer writes to a .part file and moves it into place only on success, so a file here is
      // a finished copy, possibly an older one after a timeout or a failed refresh.
      return File.Exists(localPath) ? localPath : null;
    }

    public void SetAppStoreHostname(string hostname)
    {
      // Persisted in the registry, so feed URLs of every product change from the next call on.
      Program.Settings.AppStoreHostname = hostname;
    }

    public void SetCacheExpirationTime(TimeSpan expiredFileAge)
    {
      Program.Settings.CacheExpiration = expiredFileAge;
    }

    public void StartDownloadLoop()
    {
      Program.Service.StartDownloadLoop();
    }

    public Version GetServiceVersion()
    {
      return Program.TelteRaUpdateVersion;
    }

    public void ResetDownloadManager()
    {
      Globals.DownloadManager.Reset();
    }

    public void UploadEventLog()
    {
      Program.Service.ExportAndUploadLogfile();
    }

    public void UploadAnalyticsLog(string logSource)
    {
      Program.Service.ExportAndUploadAnalyticsLog(logSource);
    }

    public EventLogCollection GetEventLogs()
    {
      return Program.Service.GetEventLogs();
    }
  }
}
