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
      string source = Environment.Is64BitProcess ? "Rhino 5.0 (64-bit)" : "Rhino 5.0 (32-bit)";
      string value = Guid.NewGuid().ToString();
      Analytics.LogEvent("TestEvent", "Key", value);

      string log = EventLog.LogNameFromSourceName(source, ".");
      EventLogEntry entry = new EventLog(log).Entries.Cast<EventLogEntry>().Last(e => e.Message.Contains(value));
      Assert.Equal(source, entry.Source);
      Assert.StartsWith("{\"UxEvent\":\"TestEvent\",\"Data\":{\"UserId\":\"", entry.Message);
      Assert.EndsWith("\"Key\":\"" + value + "\"}}", entry.Message);
    }
  }
}
