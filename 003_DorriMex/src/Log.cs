using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SolbeLor;
using Microsoft.Win32;

namespace DorriMex
{
  /// <summary>
  /// Writes the service's own entries to the "TelteRa" event log as "level,message,version" text
  /// and exports them as CSV or JSON. Every write swallows its own failures, so logging never
  /// throws into callers.
  /// </summary>
  static class Log
  {
    /// <summary>
    /// Debug entries carry this event id so SaveToCsv can tell them apart from other Information
    /// entries.
    /// </summary>
    private static readonly int DebugEventId = 1024;
    private static Guid m_hostId = Guid.Empty;

    static CallerId m_caller_id = null;
    public static CallerId CallerId
    {
      get {
        return m_caller_id;
      }
      set { m_caller_id = value; }
    }

    /// <summary>
    /// Parses each Program.EventLogSource entry back into its three fields. The message is
    /// everything between the first and last comma, so commas inside it survive; if Write quoted
    /// it, the quotes stay in Message. An entry with no comma, or whose last field is not a
    /// version, makes Substring or Version.Parse throw out of this method.
    /// </summary>
    public static EventLogCollection GetLogLines()
    {
      EventLogCollection result = new EventLogCollection();
      EventLog[] logs = EventLog.GetEventLogs();
      foreach (EventLog log in logs)
      {
        if (log.LogDisplayName == "TelteRa")
        {
          var entries = log.Entries;
          var first = 0;
          string email = "";
          Guid guid = Guid.Empty;
          // Every line gets the current CallerId, not the one active when the entry was written.
          if (CallerId != null)
          {
            email = CallerId.UserEmail;
            guid = CallerId.UserId;
          }

          for (int i = first; i < entries.Count; i++)
          {
            EventLogEntry entry = entries[i];
            if (entry.Source != Program.EventLogSource)
              continue;

            var line = new EventLogLine
            {
              UtcDate = entry.TimeGenerated.ToUniversalTime(),
              HostId = HostId,
              UserId = guid,
              UserEmail = email
            };

            var message = entry.Message;
            var firstComma = message.IndexOf(',');
            var lastComma = message.LastIndexOf(',');
            var logLevel = LogLevel.None;
            if (!Enum.TryParse(message.Substring(0, firstComma), out logLevel))
              logLevel = LogLevel.None;
            line.LogLevel = logLevel;
            line.ServiceVersion = Version.Parse(message.Substring(lastComma + 1));
            line.Message = message.Substring(firstComma + 1, lastComma - firstComma - 1);
            result.Add(line);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Flattens every log whose display name matches. The scans below treat a higher index as a
    /// later entry.
    /// </summary>
    static List<EventLogEntry> GetEventLogEntries(string logName)
    {
      List<EventLogEntry> result = new List<EventLogEntry>();
      EventLog[] logs = EventLog.GetEventLogs();
      foreach (EventLog log in logs)
      {
        if (log.LogDisplayName != logName)
          continue;
        foreach (EventLogEntry entry in log.Entries)
        {
          result.Add(entry);
        }
      }
      return result;
    }

    /// <summary>
    /// Walks from the newest entry down to index 1 and returns the index of the latest entry from
    /// logSource that contains content. 0 means nothing matched, because index 0 is not examined;
    /// callers then start from the beginning.
    /// </summary>
    static int GetLastMatchingEntry(List<EventLogEntry> entries, string logSource, string content)
    {
      int result = 0;
      result = Math.Max(0, entries.Count - 1);
      for (; result > 0; result--)
      {
        EventLogEntry entry = entries[result];
        if (entry.Source != logSource)
          continue;
        if (!entry.Message.Contains(content))
          continue;
        if (entry.Source != logSource)
          continue;
        break;
      }
      return result;
    }

    /// <summary>
    /// Exports logSource's entries written after the last "ExportedAsJson" marker. The caller
    /// writes the new marker once the export is uploaded, so the next export starts after it.
    /// Always returns true; failures throw.
    /// </summary>
    public static bool SaveToJson(string filename, string logSource)
    {
      // JSON format example:
      // {
      //   "AnalyticsData": [
      //     {
      //       "UxEvent": "Launch",
      //       "Data": {
      //         "Name": "Rhino.exe",
      //         "TimeStamp": "2013-10-01T14:34:35",
      //         "Success":true
      //       },
      //       "TimeUtc": "2013-10-01T21:34:36"
      //     }
      //   ],
      //   "HostId": "a15d63a3-a80b-4d91-bebb-dcf73c29b2a7"
      // }

      Log.Debug("Creating directory for {0}", filename);
      Directory.CreateDirectory(Path.GetDirectoryName(filename));

      Log.Debug("Opening file {0} for writing", filename);
      var entries = GetEventLogEntries("TelteRa");
      using (TextWriter mw = new StreamWriter(filename))
      {
        int start = GetLastMatchingEntry(entries, logSource, "ExportedAsJson");
        // Skip the marker entry itself.
        if (start > 0) start++;

        StringBuilder sb = new StringBuilder();

        // begin list
        sb.Append("{");
        sb.Append("\"AnalyticsData\":[");

        // each event type
        bool first_added = false;
        for (int i = start; i < entries.Count; i++)
        {
          EventLogEntry entry = entries[i];
          if (entry.Source != logSource)
            continue;

          if (first_added)
            sb.Append(",");

          var json = entry.Message.Trim();

          // Client entries end in two '}', of Data and of the event: only those two are cropped,
          // and the two appended below put them back, so TimeUtc lands in Data.
          if (json.StartsWith("{") && json.EndsWith("}"))
          {
            // assume this was as produced by e.g. AnWin.LogAnalyticsData()
            // this is how Client logs analytics data events

            // crop the '}' so we can add 'TimeUtc' to it
            sb.Append(json.Substring(0, json.Length - 2));
          }
          else
          {
            // assume this is a scalar,
            // this is how Service logs analytics data events

            sb
              .Append("{\"UxEvent\":\"Unknown\",\"Data\":{\"Value\":")
              .Append(ObjectToJson(json));
          }

          sb.Append(",\"TimeUtc\":").Append(ObjectToJson(entry.TimeGenerated.ToUniversalTime()));

          sb.Append("}"); // close 'Data' object
          sb.Append("}"); // close 'UxEvent' object

          first_added = true;
        }

        // end list
        sb.Append("],");

        sb.Append("\"HostId\":").Append(ObjectToJson(HostId.ToString()));

        // end analytics object
        sb.Append("}");

        mw.Write(sb.ToString());
        mw.Flush();
        mw.Close();
      }
      return true;
    }

    // We use this function to export into CSV for transmitting with BITS
    // the overhead for this (i.e. a mini-logging system within the log)
    // is not ideal, but the log is small and there is light I/O.
    public static void SaveToCsv(string filename)
    {
      bool write_debug_lines = false;
      Log.Debug("Creating directory for {0}", filename);
      Directory.CreateDirectory(Path.GetDirectoryName(filename));

      Log.Debug("Opening file {0} for writing", filename);
      var entries = GetEventLogEntries("TelteRa");
      using (TextWriter mw = new StreamWriter(filename))
      {
        // The marker is the Log.Success("Exported") the caller writes once the export is uploaded,
        // stored by Write as "Success,Exported,<version>", so each export starts after the previous one.
        int start = GetLastMatchingEntry(entries, Program.EventLogSource, "Success,Exported");
        if (start > 0) start++;

        string email = "";
        string guid = "";
        if (CallerId != null)
        {
          email = CallerId.UserEmail;
          guid = CallerId.UserId.ToString();
        }
        mw.WriteLine(String.Format("{0},{1},{2},{3},{4},{5},{6}",
                                   EscapeCsvField("Timestamp"),
                                   EscapeCsvField("EventType"),
                                   EscapeCsvField("Message"),
                                   EscapeCsvField("Version"),
                                   EscapeCsvField("HostId"),
                                   EscapeCsvField("UserId"),
                                   EscapeCsvField("UserEmail")));

        for (int i = start; i < entries.Count; i++)
        {
          EventLogEntry entry = entries[i];
          if (entry.Source != Program.EventLogSource)
            continue;
          // Debug entries are skipped unless write_debug_lines is true; Information entries with
          // other ids are kept.
          if (!write_debug_lines && entry.EntryType == EventLogEntryType.Information && entry.InstanceId == DebugEventId)
            continue;
          // entry.Message is already "level,message,version", escaped field by field in Write, so
          // these five values fill all seven header columns.
          mw.WriteLine("{0},{1},{2},{3},{4}",
          EscapeCsvField(entry.TimeGenerated.ToUniversalTime().ToString("s")),
            entry.Message,
            EscapeCsvField(HostId.ToString()),
            EscapeCsvField(guid),
            EscapeCsvField(email));
        }

        mw.Flush();
        mw.Close();
      }
    }

    static string EscapeControlChars(string s)
    {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < s.Length; i++)
        if (char.IsControl(s, i))
          sb.Append(string.Format("\\u{0}", Convert.ToInt32(s[i]).ToString("X4"), i));
        else if (s[i] == '\\')
          sb.Append("\\\\");
        else if (s[i] == '"')
          sb.Append("\\\"");
        else
          sb.Append(s[i]);
      return sb.ToString();
    }

    /// <summary>
    /// Serialises one value to JSON text. Strings and unknown types are quoted and escaped;
    /// DateTime is converted to UTC and written as yyyy-MM-ddTHH:mm:ss with no zone; numbers use
    /// ToString.
    /// </summary>
    static string ObjectToJson(object value)
    {
      StringBuilder sb = new StringBuilder();

      // just deal with all the cases here, without
      // reverting to the more expensive scheme where
      // we try to convert to a scalar type, etc.
      if (value == null)
        return "null";
      else if (value is string)
      {
        sb.Append("\"");
        sb.Append(EscapeControlChars(value as string));
        sb.Append("\"");
        return sb.ToString();
      }
      else if (value is DateTime)
      {
        DateTime utc = ((DateTime)value).ToUniversalTime();
        sb.Append("\"");
        sb.Append(utc.ToString("s"));
        sb.Append("\"");
        return sb.ToString();
      }
      else if (value is int || value is double || value is float || value is short || value is int ||
               value is Int64 || value is float)
        return value.ToString();
      else if (value is Boolean)
      {
        if ((bool)value)
          return "true";
        else
          return "false";
      }

      // fallback
      sb.Append("\"");
      sb.Append(EscapeControlChars(value.ToString()));
      sb.Append("\"");
      return sb.ToString();
    }

    /// <summary>
    /// Null or whitespace-only fields come back unchanged, so null becomes an empty column. Quotes
    /// get a backslash, and the field is wrapped in double quotes only when it holds CR, LF or a
    /// comma: a,b becomes "a,b".
    /// </summary>
    static string EscapeCsvField(string field)
    {
      if (string.IsNullOrWhiteSpace(field))
        return field;

      // http://en.wikipedia.org/wiki/Comma-separated_values
      bool escapeField = false;
      // Field is surrounded with double-quote characters (") if it
      // contains carriage returns (ASCII character 13, \r), line
      // feeds (ASCII character 10, \n) or commas. 
      var charsRequiringFieldEscape = "\r\n,".ToCharArray();
      foreach (var requiresEscaping in charsRequiringFieldEscape)
      {
        if (field.Contains(requiresEscaping))
        {
          escapeField = true;
        }
      }

      // If a double-quote appears inside a field, we escape it by
      // preceding it with a backslash.
      var escapedField = field.Replace("\"", "\\\"");

      if (escapeField)
        escapedField = "\"" + escapedField + "\"";

      return escapedField;
    }

    /// <summary>
    /// Reads the host id from HKLM\Software\TelteRa\Instance, storing a new GUID when the value is
    /// missing or unparseable, and caches it for the process. Opening the key for writing needs
    /// administrative rights. On any failure Guid.Empty is returned and not cached, so the next
    /// call tries again.
    /// </summary>
    public static Guid HostId
    {
      get {
        try
        {
          if (m_hostId != Guid.Empty)
            return m_hostId;

          // Get the HostId from the registry
          var regKey = Registry.LocalMachine.OpenSubKey(@"Software\TelteRa\", true);
          var oHostId = regKey.GetValue("Instance") as string;
          if (null == oHostId || false == Guid.TryParse(oHostId, out m_hostId))
          {
            // If registry key is not set or
            // HostId has never been initialized, then create a new one.
            m_hostId = Guid.NewGuid();
            regKey.SetValue("Instance", m_hostId.ToString());
          }

          return m_hostId;
        }
        catch
        {
          return Guid.Empty;
        }
      }
    }

    public static void Debug(string format, params object[] args)
    {
      Write(DebugEventId, LogLevel.Debug, format, args);
    }

    #region Success

    static void Success(int eventId, string message, params object[] args)
    {
      Write(eventId, LogLevel.Success, message, args);
    }

    public static void Success(string message, params object[] args)
    {
      Success(0, message, args);
    }

    #endregion

    #region Warning

    static void Warning(int eventId, string message, params object[] args)
    {
      Write(eventId, LogLevel.Warning, message, args);
    }

    public static void Warning(string message, params object[] args)
    {
      Warning(0, message, args);
    }

    #endregion

    #region Error

    static void Error(int eventId, string message, params object[] args)
    {
      Write(eventId, LogLevel.Error, message, args);
    }

    public static void Error(string message, params object[] args)
    {
      Error(0, message, args);
    }

    public static void Exception(Exception ex)
    {
      Exception(ex, null, new object[0]);
    }

    public static void Exception(Exception ex, string message, params object[] args)
    {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrWhiteSpace(message))
      {
        sb.Append(message);
        sb.Append("\r\n");
      }

      for (Exception e = ex; e != null; e = e.InnerException)
      {
        if (e != ex) sb.Append("\r\n\r\nInner Exception: ");
        else sb.Append("Exception: ");

        sb.Append(e.GetType().ToString());
        sb.Append("\r\n");
        sb.Append(e.Message);
        sb.Append("\r\n");
        sb.Append(e.Source);
        sb.Append("\r\n");
        sb.Append(e.StackTrace);
      }

      // 0xFFFF gives failure entries their own event id.
      Write(0xFFFF, LogLevel.Exception, sb.ToString(), args);
    }

    #endregion

    /// <summary>
    /// Formats and writes one entry. Any exception, including one from a bad format string, is
    /// swallowed and the entry is lost.
    /// </summary>
    static void Write(int eventId, LogLevel level, string message, object[] args)
    {
      try
      {
        EventLogEntryType entryType = EventLogEntryType.Information;
        switch (level)
        {
          case LogLevel.Warning:
            entryType = EventLogEntryType.Warning;
            break;

          case LogLevel.Error:
          case LogLevel.Exception:
            entryType = EventLogEntryType.Error;
            break;

          case LogLevel.Success:
            entryType = EventLogEntryType.SuccessAudit;
            break;

          case LogLevel.Debug:
          case LogLevel.None:
          default:
            entryType = EventLogEntryType.Information;
            break;
        }

        if (args != null)
        {
          // Every other brace is escaped, and each "{n}" placeholder is wrapped in one pair of
          // extra braces so the call to String.Format, below, outputs the argument enclosed in
          // braces: "Uploaded {0}" with "a.zip" formats to "Uploaded {a.zip}".
          var messageModified = message.Replace("{", "{{").Replace("}", "}}");
          messageModified = Regex.Replace(messageModified, "\\{\\{(\\d+)\\}\\}", "{{{$1}}}");
          message = String.Format(messageModified, args);
          // NOTE: commas are fine but not quotes
          message = message.Replace("\"", "'");
        }
        // The stored layout is level,message,version. GetLogLines and SaveToCsv depend on the
        // level sitting before the first comma and the version after the last.
        message = String.Format("{0},{1},{2}",
          EscapeCsvField(level.ToString()),
          EscapeCsvField(message),
          EscapeCsvField(Program.TelteRaUpdateVersion.ToString()));

        // An event id of 0 uses the overload without an id.
        if (eventId > 0)
        {
          EventLog.WriteEntry(Program.EventLogSource, message, entryType, eventId);
        }
        else
        {
          EventLog.WriteEntry(Program.EventLogSource, message, entryType);
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
