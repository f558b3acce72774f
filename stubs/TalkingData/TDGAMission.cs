// Stand-in for the TalkingData game analytics SDK's TDGAMission class: missions (levels) begun and
// completed; each call prints one line with its name and arguments.
public class TDGAMission
{
    public static void OnBegin(string missionId)
    {
        AnalyticsLine.Print("OnBegin", missionId);
    }

    public static void OnCompleted(string missionId)
    {
        AnalyticsLine.Print("OnCompleted", missionId);
    }
}
