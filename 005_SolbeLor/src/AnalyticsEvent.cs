/*
 * Holds one analytics event as a title plus named values and writes it as a JSON string to the
 * Windows event log. The constructor stamps every event with the user identifier from Analytics,
 * and with the email when one is known. WriteToEventLog does nothing when usage statistics are off
 * and discards any failure from EventLog.WriteEntry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace SolbeLor
{
    [Serializable]
    class AnalyticsEvent
    {
        public string EventTitle { get; set; }
        Dictionary<string, object> m_data = new Dictionary<string, object>();

        public AnalyticsEvent(string title)
        {
            EventTitle = title;
            Add("UserId", Analytics.UserId);
            if (!String.IsNullOrEmpty(Analytics.UserEmail))
            {
                Add("UserEmail", Analytics.UserEmail);
            }
        }

        /// <summary>
        /// Throws ArgumentException on a duplicate name because the values live in a Dictionary.
        /// </summary>
        public void Add(string name, object value)
        {
            m_data.Add(name, value);
        }

        public void WriteToEventLog()
        {
            if (Analytics.UsageStatisticsEnabled == false)
                return;

            string json = ToJson();
            // The event source name is chosen by process bitness, with Environment.Is64BitProcess
            // selecting the 64-bit name.
            string source = "Rhino 5.0 (32-bit)";
            if (Environment.Is64BitProcess)
                source = "Rhino 5.0 (64-bit)";
            try
            {
                EventLog.WriteEntry(source, json, EventLogEntryType.Information);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Produces {"UxEvent":"title","Data":{...}}; the Data member is always present because the
        /// constructor adds UserId.
        /// </summary>
        private string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"UxEvent\":").Append(JsonEncoder.ObjectToJson(EventTitle));
            if (m_data.Count > 0)
            {
                sb.Append(",");
                sb.Append(JsonEncoder.ToJson("Data", m_data));
            }
            sb.Append("}");
            return sb.ToString();
        }
    }   // class AnalyticsEvent
}
