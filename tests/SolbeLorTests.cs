/*
 * Logs one analytics event carrying a fresh GUID, then reads it back from the event log to check
 * its source and the JSON text around it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using SolbeLor;
using Xunit;

namespace Tests
{
  public class SolbeLorTests
  {
    [Fact]
    public void LogEventWritesItsJsonEventToTheEventLog()
    {
      ServiceFixture.RegisterAnalyticsSource();
      string source = ServiceFixture.AnalyticsSource;
      string value = Guid.NewGuid().ToString();
      Analytics.LogEvent("TestEvent", "Key", value);

      string log = EventLog.LogNameFromSourceName(source, ".");
      // Searching for the fresh GUID ties the match to the entry this run wrote.
      EventLogEntry entry = new EventLog(log).Entries.Cast<EventLogEntry>().Last(e => e.Message.Contains(value));
      Assert.Equal(source, entry.Source);
      Assert.StartsWith("{\"UxEvent\":\"TestEvent\",\"Data\":{\"UserId\":\"", entry.Message);
      Assert.EndsWith("\"Key\":\"" + value + "\"}}", entry.Message);
    }
  }
}
