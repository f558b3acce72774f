// Stand-in for the Umeng game analytics SDK's GA class: each call prints one line with its name
// and arguments, e.g. "[analytics] StartLevel lv-0".
namespace Umeng
{
    public class GA
    {
        public static void SetUserLevel(int level)
        {
            Analytics.print("SetUserLevel", level.ToString());
        }

        public static void StartLevel(string level)
        {
            Analytics.print("StartLevel", level);
        }

        public static void FinishLevel(string level)
        {
            Analytics.print("FinishLevel", level);
        }
    }
}
