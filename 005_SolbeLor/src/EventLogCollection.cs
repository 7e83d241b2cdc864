/*
 * A list of log lines under its own type name, returned by the service's GetEventLogs.
 */
using System.Collections.Generic;

namespace SolbeLor
{
  public class EventLogCollection : List<EventLogLine>
  {
  }
}
