/*
 * Data contract returned by GetUpdateStatus that describes a product's last update check and any
 * available or downloading version. ToString renders each member as Name='value' through one
 * helper, for logging.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace SolbeLor
{
  [DataContract]
  public class ProductUpdateStatus
  {
    [DataMember]
    public System.Guid ProductID { get; set; }
    [DataMember]
    public System.DateTime LastCheckDate { get; set; }
    [DataMember]
    public string LastCheckResult { get; set; }
    [DataMember]
    public System.Uri LastCheckUri { get; set; }
    [DataMember]
    public bool IsUpdateAvailable { get; set; }
    [DataMember]
    public System.Version AvailableVersion { get; set; }
    [DataMember]
    public bool IsUpdateDownloading { get; set; }
    [DataMember]
    public System.Version DownloadingVersion { get; set; }
    [DataMember]
    public double DownloadPercentComplete { get; set; }
    [DataMember]
    public string InstallerPath { get; set; }


    /// <summary>
    /// Members appear in a fixed order that differs from the declaration order, and every entry,
    /// including the last, ends with ", ".
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      LogToStringBuilder(sb, "ProductID", ProductID);
      LogToStringBuilder(sb, "IsUpdateAvailable", IsUpdateAvailable);
      LogToStringBuilder(sb, "AvailableVersion", AvailableVersion);
      LogToStringBuilder(sb, "InstallerPath", InstallerPath);
      LogToStringBuilder(sb, "LastCheckDate", LastCheckDate);
      LogToStringBuilder(sb, "LastCheckResult", LastCheckResult);
      LogToStringBuilder(sb, "LastCheckUri", LastCheckUri);
      LogToStringBuilder(sb, "IsUpdateDownloading", IsUpdateDownloading);
      LogToStringBuilder(sb, "DownloadingVersion", DownloadingVersion);
      LogToStringBuilder(sb, "DownloadPercentComplete", DownloadPercentComplete);
      return sb.ToString();
    }

    /// <summary>
    /// Null values print as (null); for example, an unset AvailableVersion gives
    /// AvailableVersion='(null)', followed by the trailing ", ". Other values use their own
    /// ToString, so booleans print as True or False.
    /// </summary>
    static void LogToStringBuilder(StringBuilder sb, string Title, object value)
    {
      sb.Append(Title).Append("='");
      if (value == null)
      {
        sb.Append("(null)");
      }
      else
      {
        sb.Append(value.ToString());
      }
      sb.Append("', ");
    }
  }
}
