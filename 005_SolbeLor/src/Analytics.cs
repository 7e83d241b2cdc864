/*
 * Builds analytics events, fills them with key/value data or exception details, and hands each one
 * to AnalyticsEvent.WriteToEventLog. Every event's constructor reads UserId and UserEmail from
 * here, and WriteToEventLog checks UsageStatisticsEnabled. All three are read from the current
 * user's registry and then cached in static fields for the life of the process. UserId also writes
 * a newly generated identifier back to the registry the first time none can be parsed there.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;

namespace SolbeLor
{
    public static class Analytics
    {
        private static Guid _host_id = Guid.Empty;
        /// <summary>
        /// These fields cache UserId, UserEmail and UsageStatisticsEnabled. Guid.Empty, null and an
        /// empty nullable mean the value has not been read yet.
        /// </summary>
        private static Guid _user_id = Guid.Empty;
        private static string _user_email = null;
        private static bool? m_usage_stats_enabled;

        /// <summary>
        /// The event already holds UserId, and UserEmail when one is stored, so passing either as
        /// the key makes the underlying Dictionary.Add throw ArgumentException.
        /// </summary>
        public static void LogEvent(string eventType, string key, object value)
        {
            AnalyticsEvent e = new AnalyticsEvent(eventType);
            e.Add(key, value);
            e.WriteToEventLog();
        }
        public static void LogEvent(string eventType, Dictionary<string, object> data)
        {
            AnalyticsEvent e = new AnalyticsEvent(eventType);
            // A null data dictionary throws before anything is written, and the same duplicate-key
            // rule applies to each copied entry.
            foreach (string key in data.Keys)
            {
                e.Add(key, data[key]);
            }
            e.WriteToEventLog();
        }
        public static void LogException(Exception ex, string applicationName, Version applicationVersion, string description)
        {
            AnalyticsEvent e = new AnalyticsEvent("Exception");
            if (!String.IsNullOrEmpty(applicationName))
                e.Add("Application", applicationName);
            // The version is added even when null, which JsonEncoder renders as JSON null; a
            // non-null Version becomes a quoted string such as "5.0.1".
            e.Add("Version", applicationVersion);
            e.Add("Type", ex.GetType().ToString());
            e.Add("Message", ex.Message);
            e.Add("StackTrace", ex.StackTrace);
            if (!String.IsNullOrEmpty(description))
                e.Add("Description", description);
            // Flattens the whole InnerException chain into one string: each level gives "Type:
            // Message" and then its stack trace. Every level after the first is preceded by an
            // "Inner Exception:" header. With no inner exception the builder stays empty and no
            // InnerException entry is added.
            Exception next = ex.InnerException;
            StringBuilder sb = new StringBuilder();
            while (next != null)
            {
                if (sb.Length > 0)
                    sb.Append("\r\nInner Exception:\r\n");
                sb.Append(next.GetType().ToString()).Append(": ");
                sb.Append(next.Message).Append("\r\n");
                sb.Append(next.StackTrace).Append("\r\n");
                next = next.InnerException;
            }
            if (sb.Length > 0)
                e.Add("InnerException", sb.ToString());
            e.WriteToEventLog();
        }

        internal static Guid UserId
        {
            get
            {
                // Resolved once per process from the per-user key, which CreateSubKey opens or
                // creates.
                if(_user_id == Guid.Empty)
                {
                    using(RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\TelteRa"))
                    {
                        if (key != null)
                        {
                            string uid_hex = key.GetValue("uid") as string;
                            if (!String.IsNullOrWhiteSpace(uid_hex))
                            {
                                // A value that fails to parse leaves _user_id at Guid.Empty, so
                                // the next block replaces it.
                                Guid.TryParse(uid_hex, out _user_id);
                            }
                        }
                        // Generates a fresh identifier and stores it under "uid", so later runs
                        // read the same one.
                        if(_user_id==Guid.Empty)
                        {
                            _user_id = Guid.NewGuid();
                            key.SetValue("uid", _user_id.ToString());
                        }
                    }
                }
                return _user_id;
            }
        }

        internal static string UserEmail
        {
            get
            {
                // A missing key gives an empty string, which AnalyticsEvent treats as no email. If
                // the key exists without an "email" string value, the cache stays null and the
                // registry is read again on the next call.
                if(_user_email==null)
                {
                    using(RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\TelteRa"))
                    {
                        if(key!=null)
                        {
                            _user_email = key.GetValue("email") as string;
                        }
                        else
                        {
                            _user_email = "";
                        }
                    }
                }
                return _user_email;
            }
        }


        internal static bool UsageStatisticsEnabled
        {
            get
            {
                // Defaults to true when the settings key or its "Enabled" value is missing or
                // empty; the answer is cached after the first read.
                if(m_usage_stats_enabled.HasValue == false)
                {
                    bool enabled = true;
                    using(RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\TelteRa\\TelteRaUpdate", false))
                    {
                        if(key==null)
                            m_usage_stats_enabled = enabled;
                        else
                        {
                            string str = (string)key.GetValue("Enabled");
                            if (string.IsNullOrEmpty(str))
                                m_usage_stats_enabled = enabled;
                            else
                            {
                                // Only the first character decides, case-insensitively: "Yes",
                                // "true" and "1" enable, while "no", "false", "0" or any other
                                // start disable.
                                char c = str.ToLowerInvariant()[0];
                                if ('y' == c || 't' == c || '1' == c)
                                    m_usage_stats_enabled = true;
                                else
                                    m_usage_stats_enabled = false;
                            }
                        }
                    }
                }
                return m_usage_stats_enabled.Value;
            }
        }
    }
}
