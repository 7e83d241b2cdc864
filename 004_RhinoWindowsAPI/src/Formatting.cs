/*
 * Turns file times and sizes into short texts for the recovery panels.
 */
using System;

namespace Rhino.WindowsAPI
{
  /// <summary>Texts of the recovery panels: "1 minute ago", "Size: 362 MB".</summary>
  internal static class Formatting
  {
    public static string FriendlyDateFormat(DateTime time)
    {
      // A time in the future gives a negative age, which is below a minute, so it reads "just
      // now".
      TimeSpan age = DateTime.Now - time;
      if (age < TimeSpan.FromMinutes(1))
        return "just now";
      if (age < TimeSpan.FromHours(1))
        return Ago((int)age.TotalMinutes, "minute");
      // Counts are truncated: a file 119 minutes old reaches this branch and gives "1 hour ago".
      if (age < TimeSpan.FromDays(1))
        return Ago((int)age.TotalHours, "hour");
      if (age < TimeSpan.FromDays(7))
        return Ago((int)age.TotalDays, "day");
      return time.ToString("D");
    }

    static string Ago(int count, string unit)
    {
      return count + " " + unit + (count == 1 ? "" : "s") + " ago";
    }

    public static string FriendlyFilesizeFormat(long bytes)
    {
      string[] units = { "bytes", "KB", "MB", "GB", "TB" };
      double size = bytes;
      int unit = 0;
      // For example, 379,584,512 bytes divides twice to give "362 MB". The cap on unit keeps sizes
      // of 1024 TB and more in TB.
      while (size >= 1024 && unit < units.Length - 1)
      {
        size /= 1024;
        unit++;
      }
      return string.Format("Size: {0} {1}", unit == 0 ? size.ToString("0") : size.ToString("0.#"), units[unit]);
    }
  }
}
