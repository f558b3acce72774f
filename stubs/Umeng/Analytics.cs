// Stand-in for the Umeng analytics SDK's Analytics class: each call prints one line with its name
// and arguments, e.g. "[analytics] Event Open_Times".
using System;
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
            print("StartWithAppKeyAndChannelId", appKey, channelId);
        }

        public static void SetCheckDevice(bool value)
        {
            print("SetCheckDevice", value.ToString());
        }

        public static void Event(string eventId)
        {
            print("Event", eventId);
        }

        /// <summary>
        /// An event with a label.
        /// </summary>
        public static void Event(string eventId, string label)
        {
            print("Event", eventId, label);
        }

        /// <summary>
        /// An event with attributes, printed as {key=value, ...}.
        /// </summary>
        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            List<string> pairs = new List<string>();
            if (null != attributes)
            {
                foreach (var kv in attributes)
                {
                    pairs.Add(kv.Key + "=" + kv.Value);
                }
            }
            print("Event", eventId, "{" + string.Join(", ", pairs) + "}");
        }

        public static void onResume(string appKey, string channelId)
        {
            print("onResume", appKey, channelId);
        }

        public static void onPause()
        {
            print("onPause");
        }

        public static void onKillProcess()
        {
            print("onKillProcess");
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
}
