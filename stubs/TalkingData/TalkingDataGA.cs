// Stand-in for the TalkingData game analytics SDK's TalkingDataGA class: each call prints one line
// with its name and arguments, e.g. "[analytics] OnEvent Open_Times".
using System;
using System.Collections.Generic;

public class TalkingDataGA
{
    public static void OnStart(string appId, string channelId)
    {
        AnalyticsLine.Print("OnStart", appId, channelId);
    }

    public static void OnEnd()
    {
        AnalyticsLine.Print("OnEnd");
    }

    /// <summary>
    /// An event with optional parameters, printed as {key=value, ...} when there are some.
    /// </summary>
    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        if (null == parameters)
        {
            AnalyticsLine.Print("OnEvent", actionId);
            return;
        }
        AnalyticsLine.Print("OnEvent", actionId, AnalyticsLine.Pairs(parameters));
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
}
