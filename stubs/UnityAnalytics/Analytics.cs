// Stand-in for Unity Analytics' UnityEngine.Analytics.Analytics class: each CustomEvent prints one
// line with its name and arguments, e.g. "[analytics] CustomEvent Open_Times".
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            Console.WriteLine("[analytics] CustomEvent " + customEventName);
        }

        /// <summary>
        /// An event with data, printed as {key=value, ...}.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            List<string> pairs = new List<string>();
            if (null != eventData)
            {
                foreach (var kv in eventData)
                {
                    pairs.Add(kv.Key + "=" + kv.Value);
                }
            }
            Console.WriteLine("[analytics] CustomEvent " + customEventName + " {" + string.Join(", ", pairs) + "}");
        }
    }
}
