// Stand-in for Unity Analytics (namespace UnityEngine.Analytics): a custom event is written as one
// line to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = "analytics " + customEventName;
            if (eventData != null && eventData.Count > 0)
            {
                line += " " + string.Join(", ", eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            }
            Console.WriteLine(line);
            return AnalyticsResult.Ok;
        }
    }
}
