/*
 * The service contract that ClientChannel calls over the binding it builds. Each method is one
 * operation the update service performs for a client, with CallerId, the enums and the other
 * arguments passed as serialized values.
 */
using System;
using System.Globalization;
using System.ServiceModel;

namespace SolbeLor
{
  [ServiceContract]
  public interface IClientService
  {
    [OperationContract]
    string Echo(string message);


    [OperationContract]
    void RegisterProduct(CallerId userId,
        Guid productID,
        Version installedVersion,
        Platform platform,
        Edition edition,
        CultureInfo LocaleID,
        StabilityLevel stabilityLevel);


    /// <summary>
    /// Takes the same arguments as RegisterProduct and returns the service's ProductUpdateStatus
    /// for that product.
    /// </summary>
    [OperationContract]
    ProductUpdateStatus GetUpdateStatus(CallerId userId,
        Guid ProductID,
        Version installedVersion,
        Platform platform,
        Edition edition,
        CultureInfo LocaleID,
        StabilityLevel stabilityLevel);


    [OperationContract]
    string DownloadFile(string remoteUrl, TimeSpan cacheExpiration);


    [OperationContract]
    void SetAppStoreHostname(string hostname);


    [OperationContract]
    void SetCacheExpirationTime(TimeSpan expiredFileAge);


    [OperationContract]
    void StartDownloadLoop();


    [OperationContract]
    Version GetServiceVersion();

    [OperationContract]
    void ResetDownloadManager();


    [OperationContract]
    void UploadEventLog();


    [OperationContract]
    void UploadAnalyticsLog(string logSource);


    /// <summary>
    /// The returned EventLogLine items are data contracts, so each field arrives filled.
    /// </summary>
    [OperationContract]
    EventLogCollection GetEventLogs();
  }
}
