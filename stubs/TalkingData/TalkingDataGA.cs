// Stand-in for the TalkingData game analytics SDK's TalkingDataGA class: each call prints one line
// with its name and arguments, e.g. "[analytics] OnEvent Open_Times".
using System;
using System.Collections.Generic;

public class TalkingDataGA
{
    public static void OnStart(string appId, string channelId)
    {
        print("OnStart", appId, channelId);
    }

    public static void OnEnd()
    {
        print("OnEnd");
    }

    /// <summary>
    /// An event with optional parameters, printed as {key=value, ...} when there are some.
    /// </summary>
    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        if (null == parameters)
        {
            print("OnEvent", actionId);
            return;
        }
        List<string> pairs = new List<string>();
        foreach (var kv in parameters)
        {
            pairs.Add(kv.Key + "=" + kv.Value);
        }
        print("OnEvent", actionId, "{" + string.Join(", ", pairs) + "}");
    }

    /// <summary>
    /// An id for this machine that stays the same between runs (the machine and user names,
    /// hashed).
    /// </summary>
    public static string GetDeviceId()
    {
        string source = Environment.MachineName + "/" + Environment.UserName;
        uint hash = 2166136261;
        foreach (char ch in source)
        {
            hash = (hash ^ ch) * 16777619;
        }
        return hash.ToString("x8");
    }

    /// <summary>
    /// Prints "[analytics] name arg1 arg2 ...".
    /// </summary>
    internal static void print(string name, params string[] args)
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
}
