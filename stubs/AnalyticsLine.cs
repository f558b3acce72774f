// Shared by the analytics SDK stand-ins (stubs/Umeng, stubs/TalkingData, stubs/UnityAnalytics): each
// call they stand in for prints one line, "[analytics] name arg1 arg2 ...".
using System;
using System.Collections.Generic;

internal static class AnalyticsLine
{
    /// <summary>
    /// Prints "[analytics] name arg1 arg2 ...".
    /// </summary>
    public static void Print(string name, params string[] args)
    {
        List<string> parts = new List<string>();
        parts.Add("[analytics]");
        parts.Add(name);
        foreach (var a in args)
        {
            parts.Add(null == a ? "null" : a);
        }
        Console.WriteLine(string.Join(" ", parts));
    }

    /// <summary>
    /// Parameters as {key=value, ...}; none gives {}.
    /// </summary>
    public static string Pairs<TValue>(IEnumerable<KeyValuePair<string, TValue>> parameters)
    {
        List<string> pairs = new List<string>();
        if (null != parameters)
        {
            foreach (var kv in parameters)
            {
                pairs.Add(kv.Key + "=" + kv.Value);
            }
        }
        return "{" + string.Join(", ", pairs) + "}";
    }
}
