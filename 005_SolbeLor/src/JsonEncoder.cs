/*
 * Turns strings, dates, five number types, booleans, string-keyed dictionaries and object lists
 * into JSON text by hand, recursing through nested dictionaries and lists. ToJson puts a quoted
 * name in front of the value, which AnalyticsEvent uses for its "Data" member. SelfTest checks one
 * fixed sample against an expected string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SolbeLor
{
    static class JsonEncoder
    {
        /// <summary>
        /// Writes a name/value pair where value is an object containing sub-values. E.g:
        /// "data":{"datestamp":"2013-01-02T03:04:05Z", "description":"...", ...}
        /// </summary>
        /// <param name="name">The name of the value.</param>
        /// <param name="data">The data dictionary.</param>
        /// <returns>A string containing the JSON formatted dictionary.</returns>
        public static string ToJson(string name, Dictionary<string, object> data)
        {
            // The output is a name/value pair without surrounding braces; for example, name "test"
            // with an empty dictionary gives "test":{}. The caller must supply the enclosing
            // object.
            StringBuilder sb = new StringBuilder();
            sb.Append(ObjectToJson(name)).Append(":");
            sb.Append(ObjectToJson(data));
            return sb.ToString();
        }

        /// <summary>
        /// Takes the value of the object and returns just that object and it's
        /// sub-objects without a name.
        /// </summary>
        /// <param name="value">The object to convert</param>
        /// <returns>A string containing the JSON formatted object.</returns>
        public static string ObjectToJson(object value)
        {
            if (value == null)
                return "null";

            // string
            if (value is string)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("\"");
                string s = value as string;
                // Backslashes are doubled first so the backslashes added by the later replacements
                // are not doubled again. For example, the characters a and newline become a,
                // backslash, n.
                s = s.Replace("\\", "\\\\");
                s = s.Replace("\b", "\\b");
                s = s.Replace("\f", "\\f");
                s = s.Replace("\n", "\\n");
                s = s.Replace("\r", "\\r");
                s = s.Replace("\t", "\\t");
                s = s.Replace("\"", "\\\"");
                sb.Append(s);
                sb.Append("\"");
                return sb.ToString();
            }
            // datetime
            if (value is DateTime)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("\"");
                // The "s" sortable format drops fractions of a second and any time zone, giving
                // text such as 2013-01-02T03:04:05.
                sb.Append(((DateTime)value).ToString("s"));
                sb.Append("\"");
                return sb.ToString();
            }
            // numbers...
            if (value is int || value is double || value is short || value is long || value is float)
            {
                // Only these five types are written bare; decimal, byte, unsigned and other
                // numeric types fall through to ToString and come out as quoted strings. Invariant
                // culture keeps the decimal point, so 34.2 is never written as 34,2.
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            // bool
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            // dictionary<string,object>
            if (value is Dictionary<string, object>)
            {
                Dictionary<string, object> data = value as Dictionary<string, object>;
                StringBuilder sb = new StringBuilder();
                sb.Append("{");
                if(data.Count>0)
                {
                    // The "first" flag becomes true once an element has been written, so commas go
                    // between elements and never before the first.
                    bool first = false;
                    foreach (string name in data.Keys)
                    {
                        if (first)
                            sb.Append(",");
                        // writes the "name":value pair...
                        sb.Append(ObjectToJson(name));
                        sb.Append(":");
                        // Values recurse, so nested dictionaries and List<object> values become
                        // nested objects and arrays. Other list types, such as List<string>, do
                        // not match and end up as their ToString text.
                        sb.Append(ObjectToJson(data[name]));
                        first = true;
                    }
                }
                sb.Append("}");
                return sb.ToString();
            }
            // List<object>
            if (value is List<object>)
            {
                List<object> list = value as List<object>;
                StringBuilder sb = new StringBuilder();
                sb.Append("[");
                if (list.Count > 0)
                {
                    bool first = false;
                    foreach (object o in list)
                    {
                        if (first)
                            sb.Append(",");
                        // writes the value...
                        sb.Append(ObjectToJson(o));
                        first = true;
                    }
                }
                sb.Append("]");
                return sb.ToString();
            }

            // Any other value, such as a Guid or Version, is written as the quoted JSON string of
            // its ToString result.
            return ObjectToJson(value.ToString());
        }

        /// <summary>
        /// Returns true only when the sample encodes to exactly the expected text, which covers
        /// escaping, the date format, invariant numbers, a mixed list and a null value.
        /// </summary>
        internal static bool SelfTest()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("Date", new DateTime(2013, 1, 2, 3, 4, 5));
            data.Add("String", "This is a multiline\nstring with other\tcontrol characters\r\nin it");
            data.Add("Number", 34.2f);
            data.Add("Integer", 15);
            data.Add("List", new List<object> { "A", "B", "C", "D", "E", new DateTime(2000,1,5,13,55,25) });
            data.Add("Empty", null);
            string json = JsonEncoder.ToJson("test", data);
            string json1 = "\"test\":{\"Date\":\"2013-01-02T03:04:05\",\"String\":\"This is a multiline\\nstring with other\\tcontrol characters\\r\\nin it\",\"Number\":34.2,\"Integer\":15,\"List\":[\"A\",\"B\",\"C\",\"D\",\"E\",\"2000-01-05T13:55:25\"],\"Empty\":null}";
            if (json1 == json)
                return true;
            return false;
        }
    }
}
