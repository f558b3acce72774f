// Stand-in for the Umeng analytics SDK's Analytics class: each call prints one line with its name
// and arguments, e.g. "[analytics] Event Open_Times".
using System.Collections.Generic;

namespace Umeng
{
    public class Analytics
    {
        /// <summary>
        /// The key and channel given to StartWithAppKeyAndChannelId.
        /// </summary>
        public static string AppKey { get; private set; }
        public static string ChannelId { get; private set; }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            AppKey = appKey;
            ChannelId = channelId;
            AnalyticsLine.Print("StartWithAppKeyAndChannelId", appKey, channelId);
        }

        public static void SetCheckDevice(bool value)
        {
            AnalyticsLine.Print("SetCheckDevice", value.ToString());
        }

        public static void Event(string eventId)
        {
            AnalyticsLine.Print("Event", eventId);
        }

        /// <summary>
        /// An event with a label.
        /// </summary>
        public static void Event(string eventId, string label)
        {
            AnalyticsLine.Print("Event", eventId, label);
        }

        /// <summary>
        /// An event with attributes, printed as {key=value, ...}.
        /// </summary>
        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            AnalyticsLine.Print("Event", eventId, AnalyticsLine.Pairs(attributes));
        }

        public static void onResume(string appKey, string channelId)
        {
            AnalyticsLine.Print("onResume", appKey, channelId);
        }

        public static void onPause()
        {
            AnalyticsLine.Print("onPause");
        }

        public static void onKillProcess()
        {
            AnalyticsLine.Print("onKillProcess");
        }
    }
}
