// Stands in for UnityEngine.Analytics.Analytics: CustomEvent prints the event and keeps it in memory.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
    }

    public static class Analytics
    {
        /// <summary>The events sent, oldest first.</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string name, IDictionary<string, object> data)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add((customEventName, eventData));
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
