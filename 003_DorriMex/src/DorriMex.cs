using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using ICSharpCode.SharpZipLib.Zip;
using SolbeLor;
using Microsoft.Win32;

namespace DorriMex
{
  public partial class DorriMex : ServiceBase
  {
    ServiceHost m_client_host;
    System.Timers.Timer m_download_timer;
    private IDownloadManager DownloadManager = Globals.DownloadManager;
    #region Initialization

    /// <summary>
    /// The timer keeps the default AutoReset and raises Elapsed on pool threads, so it can fire
    /// again while a pass runs. DownloadLoop stops it on entry and guards with m_inDownloadLoop.
    /// </summary>
    public DorriMex()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // Initialize download timer
      m_download_timer = new System.Timers.Timer();
      m_download_timer.Elapsed += new ElapsedEventHandler(DownloadLoop);
    }

    protected override void OnStart(string[] args)
    {
      StartService();
    }

    private object m_locker = new object();
    bool m_inOnStop;
    bool m_inDownloadLoop;
    bool m_restartRequested;
    readonly object m_timerLocker = new object();
    /// <summary>
    /// Only stops the timer and raises the flag. A running pass notices the flag between products
    /// and returns.
    /// </summary>
    protected override void OnStop()
    {
      Log.Success("Service Stopping");

      m_download_timer.Stop();
      m_inOnStop = true;
      if (m_client_host != null)
        m_client_host.Close();
    }

    /// <summary>
    /// Each step is isolated, so a failure in one still lets the next run. A failure is logged and
    /// requests a log upload at the end. The service keeps running even if the pipe host could not
    /// be opened.
    /// </summary>
    public void StartService()
    {
      bool attempt_log_upload = false;
      try
      {
        // Sets the culture for this thread only.
        Thread.CurrentThread.CurrentCulture = new CultureInfo(1033); // en-US
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(1033); // en-US
      }
      catch (Exception ex)
      {
        Log.Exception(ex, "Exception setting current thread culture");
        attempt_log_upload = true;
      }
      try
      {
        // Creating the event source needs administrative rights.
        if (!EventLog.SourceExists(Program.EventLogSource))
          EventLog.CreateEventSource(Program.EventLogSource, "TelteRa");

        var logs = EventLog.GetEventLogs();
        foreach (var log in logs)
        {
          if (log.LogDisplayName == "TelteRa")
          {
            try
            {
              log.MaximumKilobytes = 4 * 1024; // max size in kilobytes (4 megabytes)
              log.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 365); // keep 365 days, overwrite as need
            }
            catch (NotSupportedException)
            {
              // Mono's local event log has no size or overflow settings.
            }
          }
        }

        Log.Success("Service Starting");
      }
      catch (Exception ex)
      {
        Log.Exception(ex, "StartService Exception");
        attempt_log_upload = true;
      }

      try
      {
        CreateWcfHost();
      }
      catch (Exception ex)
      {
        Log.Exception(ex, "CreateWcfHost Exception");
        attempt_log_upload = true;
      }

      if (attempt_log_upload)
      {
        ExportAndUploadLogfile();
      }
    }

    protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
    {
      try
      {
        // After resume the timer is stopped and nothing here restarts it, so downloads wait for
        // the next StartDownloadLoop.
        if (powerStatus == PowerBroadcastStatus.ResumeSuspend)
        {
          Log.Debug("OnPowerEvent called with ResumeSuspend.");
          m_download_timer.Stop();
        }
      }
      catch (Exception ex)
      {
        Log.Exception(ex, "OnPowerEvent Exception");
      }
      return base.OnPowerEvent(powerStatus);
    }

    protected override void OnShutdown()
    {
      OnStop();
      base.OnShutdown();
    }

    #endregion

    /// <summary>
    /// Remove old version folders from the download cache, keeping the two most recently written ones
    /// </summary>
    void Cleanup()
    {
      string[] sub_folders = Directory.GetDirectories(DownloadManager.DownloadCacheRoot);
      foreach (var folder in sub_folders)
      {
        var root_folder = Path.GetFileName(folder);
        // Only 32-character folder names are treated as product folders; anything else in the
        // cache root is left alone.
        if (root_folder.Length != (16 * 2))
          continue; // folder name is not a guid (32 hex digits)

        var version_folders = Directory.GetDirectories(folder);
        // Newest first by last write time. With five version folders, indexes 2 to 4 are deleted.
        // A folder that cannot be deleted is logged and skipped. A missing cache root makes
        // GetDirectories throw to the caller.
        Array.Sort(version_folders, (a, b) => Directory.GetLastWriteTimeUtc(b).CompareTo(Directory.GetLastWriteTimeUtc(a)));
        for (int i = 2; i < version_folders.Length; i++)
        {
          try
          {
            Directory.Delete(version_folders[i], recursive: true);
          }
          catch (Exception ex)
          {
            Log.Warning("Cleanup unable to delete folder '{0}'; '{1}'", version_folders[i], ex.Message);
          }
        }
      }
    }

    #region DownloadLoop

    /// <summary>
    /// While a pass runs, asks that pass to restart the timer when it ends. Starting a
    /// stopped timer resets the back-off to the minimum interval.
    /// </summary>
    public void StartDownloadLoop()
    {
      lock (m_timerLocker)
      {
        // A pass running now may have taken its product list before this call: it runs again.
        m_restartRequested = true;
        if (m_inDownloadLoop)
        {
          Log.Debug("Service currently in download loop; StartDownloadLoop returning without starting timer.");
          return;
        }

        if (!m_download_timer.Enabled)
        {
          m_download_timer.Interval = Program.Settings.MinimumActiveDownloadInterval.TotalMilliseconds;
          m_download_timer.Start();
        }
      }
    }

    /// <summary>
    /// One pass in two phases. First, each product's feed file is checked or fetched. Then, for
    /// feeds already downloaded, the installer they describe is checked or fetched. active means
    /// something is still pending and the timer must run again.
    /// </summary>
    private void DownloadLoop(object sender, ElapsedEventArgs e)
    {
      // WARNING - This function should be as fool-proof as possible.
      bool active = false;

      // Parallel lists: completedProducts[i] belongs to completedDownloads[i].
      List<DownloadState> completedDownloads = new List<DownloadState>();
      List<Product> completedProducts = new List<Product>();

      try
      {
        if (m_inDownloadLoop)
        {
          // WARNING - DownloadLoop is not re-entrant.
          Log.Error("DownloadLoop() called while m_inDownloadLoop == true; DownloadLoop() returning and performing no action.");
          // Returning here skips the restart block below, so the pass already running keeps its
          // flag and its timer state.
          return;
        }

        Log.Debug("DownloadLoop Starting");
        m_inDownloadLoop = true;
        m_restartRequested = false;
        m_download_timer.Stop();

        foreach (Product product in ProductCollection.UniqueProducts)
        {
          if (m_inOnStop) break;
          DownloadState download_state = DownloadManager.GetDownloadState(product.UpdateUrl, product.LocalFilePath);
          TimeSpan expiration = Program.Settings.GetCacheExpiration(product.StabilityLevel);

          // No state at all: everything for this feed is deleted before a fresh download starts.
          if (download_state == null)
          {
            Log.Debug("DownloadInfo missing for '{0}' -> '{1}'", product.UpdateUrl, product.LocalFilePath);

            // Ensure all files related to download_state (and any download service api state) are removed prior to beginning a new download.
            DownloadManager.CancelDownload(product.UpdateUrl, product.LocalFilePath, CancelDownloadOptions.DeletePayload);
            DownloadManager.BeginDownload(product.UpdateUrl, product.LocalFilePath,
                                         5, Program.Settings.DownloadRetryInterval, false);
            active = true;
          }
          else if (download_state.IsStale(expiration))
          {
            // Stale state keeps the existing payload while the feed is fetched again.
            Log.Debug("DownloadInfo stale for '{0}' -> '{1}' (more than {2} old, written {3})", product.UpdateUrl, product.LocalFilePath, expiration.ToString(), download_state.DateLastUpated.ToString("s"));

            DownloadManager.CancelDownload(product.UpdateUrl, product.LocalFilePath, CancelDownloadOptions.RetainPayload);
            DownloadManager.BeginDownload(product.UpdateUrl, product.LocalFilePath,
                                         5, Program.Settings.DownloadRetryInterval, false);

            active = true;
          }
          else
          {
            switch (download_state.DownloadStatus)
            {
              case DownloadStatus.Downloaded:
                Log.Debug("DownloadInfo is current for '{0}' -> '{1}' (updated {2} is within {3})",
                    product.UpdateUrl, product.LocalFilePath, download_state.DateLastUpated.ToString("s"), expiration.ToString());

                // download_state has a serialized referece to a file that has not expired (age less than cacheExpiration).
                // We want to fall through to UpdateProductVersion to ensure clients are notified if the file specified
                // in the info file has changed for any reason.
                completedDownloads.Add(download_state);
                completedProducts.Add(product);
                break;
              case DownloadStatus.WaitingToRetry:
                // the most common cause of WaitingToRetry is when Client has finished downloading and is waiting
                // for us to install, which we do not do in the background install any longer.
                TimeSpan age = DateTime.Now - download_state.DateLastUpated;
                // Retry only after DownloadRetryInterval has passed since the last state update.
                // The download counts as active either way.
                if (age > Program.Settings.DownloadRetryInterval)
                {
                  DownloadManager.RetryDownload(download_state.RemoteUrl, download_state.LocalPath);
                }
                active = true;
                break;
              // Permanent failures leave active unset, so on their own they do not keep the timer
              // running.
              case DownloadStatus.MaximumRetriesReached:
              case DownloadStatus.ErrorOnDownload:
                Log.Error("Download failed permanently for '{0}' -> '{1}'", product.UpdateUrl, product.LocalFilePath);
                break;
              case DownloadStatus.FileNotFound:
                Log.Warning("Remote file not found for '{0}' -> '{1}'", product.UpdateUrl, product.LocalFilePath);
                break;
              case DownloadStatus.Cancelled:
                // We may have been killed prior to completing a download.
                // We need to delete the download (there is no version folder at this point).
                Log.Debug("Download cancelled externally. Starting download for '{0}' -> '{1}'", product.UpdateUrl, product.LocalFilePath);

                // Ensure all files related to download_state (and any download service api state) are removed prior to beginning a new download.
                DownloadManager.CancelDownload(product.UpdateUrl, product.LocalFilePath, CancelDownloadOptions.DeletePayload);
                DownloadManager.BeginDownload(product.UpdateUrl, product.LocalFilePath,
                                             5, Program.Settings.DownloadRetryInterval, false);

                active = true;
                break;
              case DownloadStatus.InTransit:
                active = true;
                break;
              // Any other status, such as DigitalSignatureNotValid, throws and ends the whole
              // pass; the remaining products are not checked this time.
              default:
                throw new TelteRaUpdateException("Unexpected DownloadStatus: " + download_state.DownloadStatus);
            }
          }
        }

        // See if any new pending updates or rollbacks exist.
        for (int i = 0; i < completedDownloads.Count; i++)
        {
          // Returning during shutdown skips the restart block, so the timer stays stopped.
          if (m_inOnStop) return;
          Product product = completedProducts[i];
          DownloadState download_state = completedDownloads[i];
          ProductVersionDescription version_info = ProductVersionDescription.Load(download_state.LocalPath);
          // An unreadable feed skips only this product.
          if (version_info == null) continue;

          // Example: version 1.5 with a DownloadUrl ending in setup.msi gives
          // DownloadDirectory\1.5\setup.msi, so each version gets its own folder.
          string target_product_download_file_path =
            Path.Combine(product.DownloadDirectory, version_info.Version.ToString(),
                       Path.GetFileName(version_info.DownloadUrl));

          // Equal versions need nothing. An older installed version, or a feed with Rollback set,
          // triggers the download even when the feed's version is lower.
          if (product.InstalledVersion == version_info.Version)
          {
            Log.Debug("Installed version is the latest [{0}] {1}", version_info.Version, Path.GetFileName(target_product_download_file_path));
          }
          else
          {
            // Current version is less than what's available - e.g. if installed version is 1.4 and available version is 1.5.
            // or current version is rolled-back - e.g. installed version is 1.5 and available version is 1.4 and Rollback is true in product description.
            // A client that knows no installed version (null) gets the available one.
            if (product.InstalledVersion == null || product.InstalledVersion < version_info.Version || version_info.Rollback)
            {
              DownloadState product_download_state = DownloadManager.GetDownloadState(version_info.DownloadUrl, target_product_download_file_path);
              bool extract = false;
              // .msi and .exe files, in any letter case, are started with extract set to true.
              if(target_product_download_file_path.EndsWith(".msi", System.StringComparison.InvariantCultureIgnoreCase))
              {
                extract = true;
              }
              else if(target_product_download_file_path.EndsWith(".exe", System.StringComparison.InvariantCultureIgnoreCase))
              {
                extract = true;
              }
              if (product_download_state == null)
              {
                Log.Debug("Starting download: '{0}' -> '{1}'", version_info.DownloadUrl, target_product_download_file_path);
                DownloadManager.BeginDownload(version_info.DownloadUrl, target_product_download_file_path,
                                              5, Program.Settings.DownloadRetryInterval, extract);
				
                active = true;
                continue;
              }

              // Statuses not listed here fall out of the switch with no action.
              switch (product_download_state.DownloadStatus)
              {
                case DownloadStatus.Cancelled:
                  Log.Debug("Download cancelled externally; restarting: '{0}' -> '{1}'", version_info.DownloadUrl, target_product_download_file_path);

                  // Ensure all files related to download_state (and any download service api state) are removed prior to beginning a new download.
                  DownloadManager.CancelDownload(version_info.DownloadUrl, target_product_download_file_path, CancelDownloadOptions.DeletePayload);
                  DownloadManager.BeginDownload(version_info.DownloadUrl, target_product_download_file_path,
                                               5, Program.Settings.DownloadRetryInterval, extract);

                  active = true;
                  continue;
                case DownloadStatus.MaximumRetriesReached:
                case DownloadStatus.FileNotFound:
                case DownloadStatus.ErrorOnDownload:
                  // Failures on Milestone products are logged as warnings, and on other products
                  // as errors.
                  if (product.StabilityLevel == StabilityLevel.Milestone)
                    Log.Warning("Download failed: '{0}' -> '{1}' ({2})", version_info.DownloadUrl, target_product_download_file_path, product_download_state.DownloadStatus);
                  else
                    Log.Error("Download failed: '{0}' -> '{1}' ({2})", version_info.DownloadUrl, target_product_download_file_path, product_download_state.DownloadStatus);
                  continue;
                case DownloadStatus.DigitalSignatureNotValid:
                  Log.Warning("Download failed; Digital Signature Not Valid: '{0}' -> '{1}' ({2})", version_info.DownloadUrl, target_product_download_file_path, product_download_state.DownloadStatus);

                  // Retry a bad signature after the retry interval in case the version on the server was modified after it was originally uploaded (we don't want to force a new version).
                  TimeSpan age = DateTime.Now - product_download_state.DateLastUpated;
                  // A bad signature is retried after the retry interval; until then it does not
                  // count as active.
                  if (age > Program.Settings.DownloadRetryInterval)
                  {
                    DownloadManager.RetryDownload(version_info.DownloadUrl, target_product_download_file_path);
                    active = true;
                  }
                  continue;
                case DownloadStatus.WaitingToRetry:
                  TimeSpan time_since_last_state_update = DateTime.Now - product_download_state.DateLastUpated;
                  if (time_since_last_state_update > Program.Settings.DownloadRetryInterval)
                  {
                    DownloadManager.RetryDownload(version_info.DownloadUrl, target_product_download_file_path);
                    active = true;
                  }
                  continue;
                case DownloadStatus.Downloaded:
                  Log.Debug("Download complete: '{0}' -> '{1}'", version_info.DownloadUrl, target_product_download_file_path);
                  continue;

                case DownloadStatus.InTransit:
                  active = true;
                  continue;
              }
            }
            else
            {
              Log.Debug("Installed version ({0}) is newer than available version ({1}) and Rollback = {2}"
                , product.InstalledVersion, version_info.Version, version_info.Rollback);
            }
          }
        }

        m_inDownloadLoop = false;
      }
      catch (Exception ex) // Exception will be TelteRaUpdateException or DownloadException
      {
        // After an exception, active reflects only the products handled before it.
        Log.Exception(ex, "DownloadLoop Exception");
      }
      // ensure another timer is started if necessary

      try
      {
        // Cleared here as well, so an exception during the pass cannot lock out later passes.
        m_inDownloadLoop = false;
        // Decided under the lock StartDownloadLoop takes, so a start asked for meanwhile is not stopped here.
        lock (m_timerLocker)
        {
          if (active || m_restartRequested)
          {
            if (m_download_timer.Interval == 0)
            {
              m_download_timer.Interval = Program.Settings.MinimumActiveDownloadInterval.TotalMilliseconds;
            }
            else
            {
              // Back-off while work is pending: the interval doubles each pass up to
              // MaximumActiveDownloadInterval. Example with a 60 s minimum and a 30 min maximum: 120
              // s, 240 s, 480 s, 960 s, then 1920 s capped to 1800 s.
              m_download_timer.Interval = Math.Min(m_download_timer.Interval * 2.0, Program.Settings.MaximumActiveDownloadInterval.TotalMilliseconds);
            }

            Log.Debug("Service is active; restarting download timer with delay of {0}",
                TimeSpan.FromMilliseconds(m_download_timer.Interval).ToString());
            m_download_timer.Start();
          }
          else
          {
            // Old versions are pruned and logs uploaded only when nothing is pending.
            Log.Debug("Service is inactive; stopping download timer.");
            m_download_timer.Stop();
            Cleanup();
            ExportAndUploadLogfile();
          }
        }
      }
      catch (Exception ex) // Unexpected
      {
        Log.Exception(ex, "DownloadLoop Timer Restart Exception");
      }
      Log.Debug("DownloadLoop Complete");
    }

    #endregion

    public EventLogCollection GetEventLogs()
    {
      return Log.GetLogLines();
    }

    /// <summary>
    /// Runs on a worker thread; the lock makes concurrent uploads wait for each other. A log source
    /// is uploaded at most once per LogUploadInterval, tracked by a "&lt;source&gt;-LastUploaded"
    /// value under HKLM.
    /// </summary>
    void _ExportAndUploadAnalyticsLog(Object data)
    {
      lock (m_locker)
      {
        try
        {
          // expected value to upload is the log source name
          string logSource = data as string;
          if (string.IsNullOrEmpty(logSource))
            return;

          // do not upload too often
          string reg_key_name = logSource + "-LastUploaded";
          DateTime last_uploaded = DateTime.MinValue;
          using (RegistryKey root_key = Registry.LocalMachine.CreateSubKey(@"Software\TelteRa\TelteRaUpdate\5"))
          {
            if (root_key != null)
            {
              string dt = root_key.GetValue(reg_key_name) as string;
              // The key must exist and must be non-empty
              if (!string.IsNullOrWhiteSpace(dt))
              {
                // If it is invalid assume the attempted entry is garbage/corrupt and will cause a failure
                // further down the line when WRITING to it.
                if (!DateTime.TryParse(dt, out last_uploaded))
                {
                  // A missing, empty or unparseable timestamp leaves DateTime.MinValue, so the
                  // upload goes ahead.
                  last_uploaded = DateTime.MinValue;
                }
              }
            }
          }

          TimeSpan elapsed = DateTime.Now - last_uploaded;
          if (elapsed < Program.Settings.LogUploadInterval)
          {
            Log.Debug("Log '{0}' was uploaded {1} ago; skipping upload", logSource, elapsed.ToString());
            return;
          }

          string filename = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "logs", "analyticslog.json");
          string zipPath = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "logs", "analyticslog.zip");

          Log.Debug("Saving event log to file '{0}'", filename);
          if (!Log.SaveToJson(filename, logSource))
            return;

          BitsUploadManager bitsUploadManager = new BitsUploadManager();
          bitsUploadManager.ZipAndUploadFile(filename, zipPath,
            "http://uploads.example/errorreporting/analyticslog.zip");
          // The marker and the timestamp are stored only after ZipAndUploadFile returns, so an
          // upload that throws is tried again, with the same entries, on the next call.
          EventLog.WriteEntry(logSource, "ExportedAsJson");
          Log.Success("Uploaded {0}", zipPath);

          // Now safe to store
          using (RegistryKey root_key = Registry.LocalMachine.CreateSubKey(@"Software\TelteRa\TelteRaUpdate\5"))
            root_key.SetValue(reg_key_name, DateTime.Now.ToString("s"));
        }
        catch (Exception ex)
        {
          Log.Exception(ex, "_ExportAndUploadAnalyticsLog Worker Thread Exception");
        }
      }
    }

    internal void ExportAndUploadAnalyticsLog(string logSource)
    {
      // A background thread does not keep the process alive, and the caller returns at once.
      Thread upload_thread = new Thread(_ExportAndUploadAnalyticsLog)
      {
        IsBackground = true
      };
      upload_thread.Start(logSource);
    }

    /// <summary>
    /// The service's own log, the way ExportAndUploadAnalyticsLog works: at most once per
    /// LogUploadInterval, the entries since the last export are saved as CSV, zipped and uploaded
    /// on a background thread.
    /// </summary>
    internal void ExportAndUploadLogfile()
    {
      Thread upload_thread = new Thread(_ExportAndUploadLogfile)
      {
        IsBackground = true
      };
      upload_thread.Start(Program.EventLogSource);
    }

    void _ExportAndUploadLogfile(Object data)
    {
      lock (m_locker)
      {
        try
        {
          string logSource = (string)data;
          string reg_key_name = logSource + "-LastUploaded";
          DateTime last_uploaded;
          using (RegistryKey root_key = Registry.LocalMachine.CreateSubKey(@"Software\TelteRa\TelteRaUpdate\5"))
          {
            if (!DateTime.TryParse(root_key.GetValue(reg_key_name) as string, out last_uploaded))
              last_uploaded = DateTime.MinValue;
          }

          TimeSpan elapsed = DateTime.Now - last_uploaded;
          if (elapsed < Program.Settings.LogUploadInterval)
          {
            Log.Debug("Log '{0}' was uploaded {1} ago; skipping upload", logSource, elapsed.ToString());
            return;
          }

          string filename = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "logs", "servicelog.csv");
          string zipPath = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "logs", "servicelog.zip");
          Log.SaveToCsv(filename);
          new BitsUploadManager().ZipAndUploadFile(filename, zipPath,
            "http://uploads.example/errorreporting/servicelog.zip");
          Log.Success("Exported");
          Log.Success("Uploaded {0}", zipPath);
          using (RegistryKey root_key = Registry.LocalMachine.CreateSubKey(@"Software\TelteRa\TelteRaUpdate\5"))
            root_key.SetValue(reg_key_name, DateTime.Now.ToString("s"));
        }
        catch (Exception ex)
        {
          Log.Exception(ex, "_ExportAndUploadLogfile Worker Thread Exception");
        }
      }
    }

    #region PingClients

    /// <summary>
    /// Hosts ClientService on a named pipe (net.tcp under Mono) under GetServicePath("localhost") with the relative
    /// address "pipe". Each step logs and rethrows with its own message so the failing step shows
    /// in the event log; StartService catches the final exception.
    /// </summary>
    void CreateWcfHost()
    {
      try
      {
        m_client_host = new ServiceHost(typeof(ClientService), new Uri(ClientChannel.GetServicePath("localhost")));
      }
      catch
      {
        Log.Error("Failed to create TelteRa Update WCF Client Service.");
        throw new Exception("Failed to create TelteRa Update WCF Client Service.");
      }

      try
      {
        m_client_host.AddServiceEndpoint(typeof(IClientService), ClientChannel.CreateBinding(), "pipe");
      }
      catch
      {
        Log.Error("Failed to add TelteRa Update WCF Client Service endpoint.");
        throw new Exception("Failed to add TelteRa Update WCF Client Service endpoint.");
      }

      try
      {
        var dbgBehavior = m_client_host.Description.Behaviors.Find<ServiceDebugBehavior>();
        if (dbgBehavior == null)
        {
          dbgBehavior = new ServiceDebugBehavior();
          // Clients receive server exception details in their faults.
          dbgBehavior.IncludeExceptionDetailInFaults = true;
          m_client_host.Description.Behaviors.Add(dbgBehavior);
        }
        else
        {
          dbgBehavior.IncludeExceptionDetailInFaults = true;
        }
      }
      catch (Exception ex)
      {
        Log.Exception(ex, "Failed to add TelteRa Update WCF Client Service debug behavior.");
        throw new Exception("Failed to add TelteRa Update WCF Client Service debug behavior.", ex);
      }

      // Disable META-DATA load request over HTTP
      // http://stackoverflow.com/a/11633865
      try
      {
        var mdBehavior = m_client_host.Description.Behaviors.Find<ServiceMetadataBehavior>();
        if (mdBehavior == null)
        {
          mdBehavior = new ServiceMetadataBehavior();
          m_client_host.Description.Behaviors.Add(mdBehavior);
        }
        // Metadata over HTTP GET is switched off whether or not the behavior already existed.
        mdBehavior.HttpGetEnabled = false;
      }
      catch (Exception ex)
      {
        Log.Exception(ex, "Failed to modify ServiceMetadataBehavior");
        throw new Exception("Failed to modify ServiceMetadataBehavior", ex);
      }

      try
      {
        m_client_host.Open();
      }
      catch (Exception ex)
      {
        Log.Exception(ex);
        throw new Exception("Failed to open TelteRa Update WCF Client Service endpoint.", ex);
      }
    }

    #endregion
  }
}
