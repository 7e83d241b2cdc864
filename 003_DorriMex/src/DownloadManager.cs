/*
 * Tracks and performs file downloads for the service. DownloadManager keeps DownloadState records
 * keyed by the pair of remote URL and local path, guards them with one lock, and writes them to an
 * XML file on every change except progress, so they outlast a restart. BeginDownload and
 * RetryDownload stamp a fresh Attempt and start a background thread; that thread streams into a
 * .part file, reports progress, then under the lock moves the file into place and records the
 * outcome, provided its Attempt is still current. GetDownloadState hands out clones, so readers
 * get snapshots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;

namespace DorriMex
{
  enum DownloadStatus { InTransit, Downloaded, WaitingToRetry, MaximumRetriesReached, ErrorOnDownload, FileNotFound, Cancelled, DigitalSignatureNotValid }

  enum CancelDownloadOptions { DeletePayload, RetainPayload }

  /// <summary>Asynchronous downloads from a remote URL to a local path; DownloadLoop polls their states.</summary>
  interface IDownloadManager
  {
    string DownloadCacheRoot { get; }
    /// <summary>null when no download of remoteUrl to localPath is known.</summary>
    DownloadState GetDownloadState(string remoteUrl, string localPath);
    void CancelDownload(string remoteUrl, string localPath, CancelDownloadOptions options);
    void BeginDownload(string remoteUrl, string localPath, int maxRetries, TimeSpan retryInterval, bool extract);
    void RetryDownload(string remoteUrl, string localPath);
    void Reset();
  }

  [DataContract]
  class DownloadState
  {
    /// <summary>
    /// RemoteUrl and LocalPath together identify a download; the same URL fetched to two paths
    /// makes two states.
    /// </summary>
    [DataMember] public string RemoteUrl { get; set; }
    [DataMember] public string LocalPath { get; set; }
    [DataMember] public DownloadStatus DownloadStatus { get; set; }
    /// <summary>Local time of the last change of state.</summary>
    [DataMember] public DateTime DateLastUpated { get; set; }
    /// <summary>
    /// Counts failed network attempts of one state; only a new BeginDownload starts again from
    /// zero.
    /// </summary>
    [DataMember] public int Retries { get; set; }
    [DataMember] public int MaxRetries { get; set; }
    [DataMember] public bool Extract { get; set; }
    [DataMember] public long BytesTransferred { get; set; }
    [DataMember] public long BytesTotal { get; set; }
    /// <summary>Changes with every start, so a cancelled transfer cannot report into a newer one.</summary>
    [DataMember] public Guid Attempt { get; set; }

    /// <summary>A finished or failed download older than the expiration; one in transit is never stale.</summary>
    public bool IsStale(TimeSpan expiration)
    {
      // With a one-day expiration, a Downloaded state last updated 25 hours ago is stale and one
      // updated 23 hours ago is not.
      return DownloadStatus != DownloadStatus.InTransit && DateTime.Now - DateLastUpated > expiration;
    }

    /// <summary>A copy, so callers read a state that the worker threads don't change under them.</summary>
    public DownloadState Clone()
    {
      // A shallow copy suffices because every member is a string, an enum, a number, a bool, a
      // DateTime or a Guid.
      return (DownloadState)MemberwiseClone();
    }

    public double PercentComplete
    {
      // 40960 of 81920 bytes gives 50.0; a total of 0, or -1 when the response sent no length,
      // gives 0.
      get { return BytesTotal > 0 ? 100.0 * BytesTransferred / BytesTotal : 0.0; }
    }
  }

  /// <summary>
  /// Downloads over HTTP (honouring http_proxy), each on a worker thread of its own. The states are kept in
  /// DownloadCacheRoot\downloads.xml, so they survive a restart; a transfer that was running when
  /// the service stopped reads back as Cancelled.
  /// </summary>
  class DownloadManager : IDownloadManager
  {
    readonly object m_locker = new object();
    readonly string m_state_file;
    /// <summary>
    /// Read and changed only while m_locker is held.
    /// </summary>
    List<DownloadState> m_states;

    public DownloadManager(string downloadCacheRoot)
    {
      DownloadCacheRoot = downloadCacheRoot;
      Directory.CreateDirectory(downloadCacheRoot);
      m_state_file = Path.Combine(downloadCacheRoot, "downloads.xml");
      m_states = new List<DownloadState>();
      try
      {
        if (File.Exists(m_state_file))
          using (var fs = File.OpenRead(m_state_file))
            m_states = (List<DownloadState>)new DataContractSerializer(typeof(List<DownloadState>)).ReadObject(fs);
      }
      catch (Exception ex)
      {
        Log.Exception(ex, "Unable to read download states from '{0}'", m_state_file);
      }
      // No thread survives a restart, so a saved InTransit state is marked Cancelled; DownloadFile
      // then starts it again, since Cancelled is neither Downloaded nor InTransit.
      foreach (var state in m_states.Where(s => s.DownloadStatus == DownloadStatus.InTransit))
        state.DownloadStatus = DownloadStatus.Cancelled;
    }

    public string DownloadCacheRoot { get; private set; }

    DownloadState Find(string remoteUrl, string localPath)
    {
      return m_states.FirstOrDefault(s => s.RemoteUrl == remoteUrl && s.LocalPath == localPath);
    }

    void Save()
    {
      // FileMode.Create rewrites the whole file with the current list; every caller holds the
      // lock.
      using (var fs = new FileStream(m_state_file, FileMode.Create))
        new DataContractSerializer(typeof(List<DownloadState>)).WriteObject(fs, m_states);
    }

    public DownloadState GetDownloadState(string remoteUrl, string localPath)
    {
      lock (m_locker)
      {
        var state = Find(remoteUrl, localPath);
        return state == null ? null : state.Clone();
      }
    }

    public void CancelDownload(string remoteUrl, string localPath, CancelDownloadOptions options)
    {
      lock (m_locker)
      {
        // A transfer still running for this pair then finds no state and deletes its .part; the
        // finished file goes only with DeletePayload.
        m_states.RemoveAll(s => s.RemoteUrl == remoteUrl && s.LocalPath == localPath);
        Save();
        if (options == CancelDownloadOptions.DeletePayload && File.Exists(localPath))
          File.Delete(localPath);
      }
    }

    public void BeginDownload(string remoteUrl, string localPath, int maxRetries, TimeSpan retryInterval, bool extract)
    {
      lock (m_locker)
      {
        // Any earlier state of the pair is dropped, so Retries restarts at zero and a transfer
        // still running for it no longer matches.
        m_states.RemoveAll(s => s.RemoteUrl == remoteUrl && s.LocalPath == localPath);
        var state = new DownloadState { RemoteUrl = remoteUrl, LocalPath = localPath, MaxRetries = maxRetries, Extract = extract };
        m_states.Add(state);
        Start(state);
      }
    }

    public void RetryDownload(string remoteUrl, string localPath)
    {
      lock (m_locker)
      {
        // The existing state is reused with its Retries count, so repeated retries move it toward
        // MaxRetries; an unknown pair does nothing.
        var state = Find(remoteUrl, localPath);
        if (state != null)
          Start(state);
      }
    }

    public void Reset()
    {
      lock (m_locker)
      {
        // Downloaded files stay on disk; running transfers find no state and discard their .part
        // files.
        m_states.Clear();
        Save();
      }
    }

    /// <summary>Called under the lock: marks the state in transit and transfers on a worker thread.</summary>
    void Start(DownloadState state)
    {
      Guid attempt = Guid.NewGuid();
      state.Attempt = attempt;
      state.DownloadStatus = DownloadStatus.InTransit;
      state.DateLastUpated = DateTime.Now;
      Save();
      // The thread gets copies of the key and attempt, so it touches the shared state only under
      // the lock.
      string remoteUrl = state.RemoteUrl, localPath = state.LocalPath;
      // Background threads do not keep the process alive once the service stops.
      new Thread(() => Transfer(remoteUrl, localPath, attempt)) { IsBackground = true }.Start();
    }

    void Transfer(string remoteUrl, string localPath, Guid attempt)
    {
      // Writing to a separate file leaves the previous complete copy at localPath untouched until
      // this transfer succeeds.
      string part = localPath + ".part";
      DownloadStatus result = DownloadStatus.Downloaded;
      try
      {
        Directory.CreateDirectory(Path.GetDirectoryName(localPath));
        using (WebResponse response = WebRequest.Create(remoteUrl).GetResponse())
        using (Stream input = response.GetResponseStream())
        using (Stream output = File.Create(part))
        {
          var buffer = new byte[81920];
          long received = 0;
          for (int n; (n = input.Read(buffer, 0, buffer.Length)) > 0;)
          {
            output.Write(buffer, 0, n);
            received += n;
            Progress(remoteUrl, localPath, attempt, received, response.ContentLength);
          }
        }
      }
      catch (Exception ex)
      {
        // A 404 becomes FileNotFound, any other web failure such as a timeout or another HTTP
        // status becomes WaitingToRetry, and anything else becomes ErrorOnDownload;
        // GetBaseException finds a WebException wrapped in another exception.
        var web = ex as WebException ?? ex.GetBaseException() as WebException;
        var response = web == null ? null : web.Response as HttpWebResponse;
        if (response != null && response.StatusCode == HttpStatusCode.NotFound)
          result = DownloadStatus.FileNotFound;
        else if (web != null)
          result = DownloadStatus.WaitingToRetry;
        else
          result = DownloadStatus.ErrorOnDownload;
        Log.Debug("Download of '{0}' failed: {1}", remoteUrl, ex.GetBaseException().Message);
      }
      lock (m_locker)
      {
        var state = Find(remoteUrl, localPath);
        // A cancelled, reset or restarted download has no state with this attempt, so the result
        // is thrown away.
        if (state == null || state.Attempt != attempt)
        {
          File.Delete(part);
          return;
        }
        if (result == DownloadStatus.Downloaded)
        {
          // File.Move fails when the target exists, so the older copy is deleted first.
          if (File.Exists(localPath))
            File.Delete(localPath);
          File.Move(part, localPath);
        }
        else
        {
          File.Delete(part);
          // With MaxRetries 5, failures one to four leave WaitingToRetry and the fifth brings
          // Retries to 5, giving MaximumRetriesReached; with MaxRetries 0 the first failure does.
          if (result == DownloadStatus.WaitingToRetry && ++state.Retries >= state.MaxRetries)
            result = DownloadStatus.MaximumRetriesReached;
        }
        state.DownloadStatus = result;
        state.DateLastUpated = DateTime.Now;
        Save();
      }
    }

    void Progress(string remoteUrl, string localPath, Guid attempt, long received, long total)
    {
      lock (m_locker)
      {
        var state = Find(remoteUrl, localPath);
        // Progress from a superseded attempt is ignored, and progress is kept in memory only,
        // never saved.
        if (state == null || state.Attempt != attempt)
          return;
        state.BytesTransferred = received;
        state.BytesTotal = total;
      }
    }
  }
}
