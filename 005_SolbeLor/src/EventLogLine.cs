/*
 * One service log entry as a data contract; every property is a DataMember, so all seven travel
 * across the service boundary.
 */
using System;
using System.Runtime.Serialization;

namespace SolbeLor
{
  /// <summary>
  /// A single line from the log.
  /// </summary>
  [DataContract]
  public class EventLogLine
  {
    [DataMember]
    public DateTime UtcDate { get; set; }

    [DataMember]
    public LogLevel LogLevel { get; set; }

    [DataMember]
    public string Message { get; set; }

    [DataMember]
    public Version ServiceVersion { get; set; }

    [DataMember]
    public Guid HostId { get; set; }
    [DataMember]
    public Guid UserId { get; set; }
    [DataMember]
    public string UserEmail { get; set; }
  }
}
