// Stand-in for the Umeng game analytics SDK's GA class: each call prints one line with its name
// and arguments, e.g. "[analytics] StartLevel lv-0".
namespace Umeng
{
    public class GA
    {
        public static void SetUserLevel(int level)
        {
            AnalyticsLine.Print("SetUserLevel", level.ToString());
        }

        public static void StartLevel(string level)
        {
            AnalyticsLine.Print("StartLevel", level);
        }

        public static void FinishLevel(string level)
        {
            AnalyticsLine.Print("FinishLevel", level);
        }
    }
}
