// Stand-in for Unity Analytics' UnityEngine.Analytics.Analytics class: each CustomEvent prints one
// line with its name and arguments, e.g. "[analytics] CustomEvent Open_Times".
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            AnalyticsLine.Print("CustomEvent", customEventName);
        }

        /// <summary>
        /// An event with data, printed as {key=value, ...}.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            AnalyticsLine.Print("CustomEvent", customEventName, AnalyticsLine.Pairs(eventData));
        }
    }
}
