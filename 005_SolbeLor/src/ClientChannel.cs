using System;
using System.ServiceModel;
using System.Globalization;

namespace SolbeLor
{
  /// <summary>
  /// Wraps a WCF named-pipe channel to the local update service. Every service call turns failures
  /// into ClientChannelException, so callers only need to catch that one type.
  /// </summary>
  public class ClientChannel : IDisposable
  {
    /// <summary>
    /// Returns the service path
    /// </summary>
    /// <param name="hostname">
    /// The host name of the service. For non-networked service operations, use
    /// localhost.
    /// </param>
    public static string GetServicePath(string hostname)
    {
        if (IsMono)
          return string.Format("net.tcp://{0}:{1}/teltera/mcneelupdate/5/", hostname, MonoTcpPort);
        return string.Format("net.pipe://{0}/teltera/mcneelupdate/5/", hostname);
    }

    /// <summary>
    /// Mono's WCF has no client channel over named pipes, so under Mono the service and its
    /// clients talk net.tcp on this local port instead.
    /// </summary>
    public const int MonoTcpPort = 47805;

    static bool IsMono
    {
      get { return Type.GetType("Mono.Runtime") != null; }
    }

    /// <summary>The binding of the service endpoint and of its clients: net.pipe, or net.tcp under Mono.</summary>
    public static System.ServiceModel.Channels.Binding CreateBinding()
    {
      if (IsMono)
        return new System.ServiceModel.Channels.CustomBinding(new System.ServiceModel.Channels.BinaryMessageEncodingBindingElement(), new MonoTcpTransport());
      return new NetNamedPipeBinding();
    }

    /// <summary>
    /// Mono's net.tcp listener compares each new connection with the remote end of every session it
    /// accepted before; a session whose socket is closing at that moment throws there, and the new
    /// connection is dropped unanswered (its client waits for ever). The listener is given a list of
    /// accepted sessions that keeps none, so that comparison never runs.
    /// </summary>
    class MonoTcpTransport : System.ServiceModel.Channels.TcpTransportBindingElement
    {
      public MonoTcpTransport() { }
      MonoTcpTransport(MonoTcpTransport source) : base(source) { }
      public override System.ServiceModel.Channels.BindingElement Clone() { return new MonoTcpTransport(this); }

      public override System.ServiceModel.Channels.IChannelListener<TChannel> BuildChannelListener<TChannel>(System.ServiceModel.Channels.BindingContext context)
      {
        var listener = base.BuildChannelListener<TChannel>(context);
        listener.GetType().GetField("accepted_channels", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
          .SetValue(listener, new KeepsNone<TChannel>());
        return listener;
      }

      class KeepsNone<T> : System.Collections.Generic.SynchronizedCollection<T>
      {
        protected override void InsertItem(int index, T item) { }
      }
    }

    string m_host_name;

    ChannelFactory<IClientService> m_factory;
    IClientService m_channel;
    System.ServiceModel.Channels.Binding m_binding;
    EndpointAddress m_endpoint;
    private object m_locker;
    private bool m_disposed;

      #region Comm Methods

      public void Echo(string message)
    {
      try
      {
        m_channel.Echo(message);
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    public void SetAppStoreHostname(string hostname)
    {
      try
      {
        m_channel.SetAppStoreHostname(hostname);
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    /// <summary>
    /// Register a product that the update service will keep track of.
    /// </summary>
    /// <param name="userId">(CallerId) The calling user.</param>
    /// <param name="productID">(Guid) Product ID</param>
    /// <param name="installedVersion">(Version) The currently installed version of the product.</param>
    /// <param name="platform">(Platform) The platform of the product.</param>
    /// <param name="edition">(Edition) The edition of the product.</param>
    /// <param name="LocaleID">(CultureInfo) The locale of the product.</param>
    /// <param name="stabilityLevel">(StabilityLevel) What kind of revision tracking is required.</param>
    public void RegisterProduct(CallerId userId, 
      System.Guid productID, 
      System.Version installedVersion, 
      Platform platform,
      Edition edition,
      CultureInfo LocaleID, 
      StabilityLevel stabilityLevel)
    {
      try
      {
        m_channel.RegisterProduct(
          userId,
          productID, 
          installedVersion, 
          platform,
          edition,
          LocaleID, 
          stabilityLevel);
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    /// <summary>
    /// HandleException always throws, so the null return below is reached only in theory; callers
    /// get an exception, not null, on failure.
    /// </summary>
    public ProductUpdateStatus GetUpdateStatus(CallerId userId,
      System.Guid productID, 
      System.Version currentVersion,
      Platform platform,
      Edition edition,
      CultureInfo LocaleID, 
      StabilityLevel stabilityLevel)
    {
      try
      {
        return m_channel.GetUpdateStatus(
          userId,
          productID, 
          currentVersion, 
          platform,
          edition,
          LocaleID, 
          stabilityLevel);
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
      return null;
    }

    /// <summary>
    /// Download a file to the local machine
    /// </summary>
    /// <param name="remoteUrl">Location of the file to download </param>
    /// <param name="cacheExpiration"></param>
    public string DownloadFile(string remoteUrl, TimeSpan cacheExpiration)
    {
      try
      {
        return m_channel.DownloadFile(remoteUrl, cacheExpiration);
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
      return null;
    }

    public void SetCacheExpirationTime(TimeSpan expiredFileAge)
    {
      try
      {
        m_channel.SetCacheExpirationTime(expiredFileAge);
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    public void StartDownloadLoop()
    {
      try
      {
        m_channel.StartDownloadLoop();
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    public Version GetServiceVersion()
    {
      try
      {
        return m_channel.GetServiceVersion();
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
      return null;
    }

    public void UploadEventLog()
    {
      try
      {
        m_channel.UploadEventLog();
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    public void UploadAnalyticsLog(string logSource)
    {
      try
      {
        m_channel.UploadAnalyticsLog(logSource);
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    public void ResetDownloadManager()
    {
      try
      {
      m_channel.ResetDownloadManager();
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    public EventLogCollection GetEventLogs()
    {
      try
      {
        return m_channel.GetEventLogs();
      }
      catch (Exception ex)
      {
        HandleException(ex);
        return null;
      }
    }

    #endregion

    /// <summary>
    /// Checked from most to least specific: FaultException derives from CommunicationException, so
    /// reordering these tests would hide the fault case. This method always throws and never
    /// returns normally.
    /// </summary>
    public void HandleException(Exception ex)
    {
      if (ex is System.ServiceModel.FaultException)
      {
        string message = string.Format(
            "There was a problem creating a communication channel with \"{0}\"." +
            "\n\nPlease contact your system administrator for assistance.",
            m_host_name);

        ClientChannelException cce = new ClientChannelException(message, ex);

        throw cce;
      }

      if (ex is System.ServiceModel.CommunicationException)
      {
        string message = string.Format(
            "There was a problem communicating with \"{0}\"." +
            "\n\nPlease contact your system administrator for assistance.",
            m_host_name);

        ClientChannelException cce = new ClientChannelException(message, ex);

        throw cce;
      }

      if (ex is TimeoutException)
      {
        string message = "The service operation has timed out." +
            "\n\nPlease contact your system administrator for assistance.";

        ClientChannelException cce = new ClientChannelException(message, ex);
        throw cce;
      }

      string message2 = string.Format(
          "An unknown exception has occurred." +
          "{0}\n\nPlease contact your system administrator for assistance.",
          ""
          );

      ClientChannelException cce2 = new ClientChannelException(message2, ex);

      throw cce2;
    }


    public ClientChannel()
    {
      m_host_name = string.Empty;
      m_locker = new object();
      m_disposed = false;
    }


    /// <summary>
    /// Returns false without creating anything for a null or empty host. Creating the channel opens
    /// no connection, so an unreachable service shows up only on the first call.
    /// </summary>
    public bool Create(string host)
    {
      m_host_name = host;
      if (string.IsNullOrEmpty(m_host_name))
      {
        return false;
      }
      bool rc = false;
      try
      {
        m_binding = CreateBinding();
        string path = GetServicePath(m_host_name) + "pipe";
        m_endpoint = new EndpointAddress(path);
        m_factory = new ChannelFactory<IClientService>(m_binding, m_endpoint);
        m_channel = m_factory.CreateChannel();
        rc = true; // success!
      }
      catch (Exception ex)
      {
        // ThrowCreationException always throws, so Dispose on the next line never runs and any
        // partly built factory is left in place.
        ThrowCreationException(ex);
        Dispose();
      }
      return rc;
    }

    public void ThrowCreationException(Exception ex)
    {
      string message = string.Format(
          "There was a problem creating a communication channel with \"{0}\"." +
          "\n\nPlease contact your system administrator for assistance.",
          m_host_name);

      ClientChannelException cce = new ClientChannelException(message);

      throw cce;
    }


    public void Dispose()
    {
      Dispose(true);

      GC.SuppressFinalize(this); // don't need the finalizer
    }

    /// <summary>
    /// Abort rather than Close is used so teardown never blocks or throws on a faulted channel.
    /// Repeated calls do nothing, and calling with disposing false leaves the object marked not
    /// disposed.
    /// </summary>
    public void Dispose(bool disposing)
    {
      if (!m_disposed)
      {
        if (disposing)
        {
          // Use a lock here to prevent us from destroying
          // the channel object while another thread might be using it.

          lock (m_locker)
          {
            if (m_channel != null)
            {
              ((IClientChannel)m_channel).Abort();
              m_channel = null; // prevents use on a nonexistent object
            }

            if (m_factory != null)
            {
              m_factory.Abort();
              m_factory = null;
            }
            // not disposable
            m_endpoint = null;
            m_binding = null;
          } // lock locker

          m_disposed = true;
        } // disposing
      } // m_disposed
    }

    public bool IsDisposed()
    {
      return m_disposed;
    }
  }

  [Serializable]
  public class ClientChannelException : Exception
  {
    public ClientChannelException() { }
    public ClientChannelException(string message) : base(message) { }
    public ClientChannelException(string message, Exception inner) : base(message, inner) { }
    protected ClientChannelException(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
      : base(info, context) { }
  }

}
