/*
 * Sends game analytics to two libraries side by side: Start opens the sessions and sets the
 * account from the device ID, OnDestroy ends the second library's session, and static helpers
 * forward each event to both. Levels are named "lv-" plus the play count, started by doStartReport
 * or doRestartReport and finished by doGameOverReport.
 */
using UnityEngine;
using System.Collections.Generic;

public class UmengReport : MonoBehaviour {

    public static int firstTime = 0;
    protected static TDGAAccount account;

    void Start()
    {

        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "GP");
        Umeng.Analytics.SetCheckDevice(false);

        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "GP");
        account = TDGAAccount.SetAccount(TalkingDataGA.GetDeviceId());

        reportUMEvent("Open_Times");
    }

    void OnDestroy()
    {
        TalkingDataGA.OnEnd();
    }

    void Update()
    {
    }


    // 基本游戏事件
    public static void reportUMEvent(string eventName)
    {
        Umeng.Analytics.Event(eventName);
        TalkingDataGA.OnEvent(eventName, null);
    }

    // 基本游戏事件统计
    public static void reportUMEvent(string key, string label)
    {
        Umeng.Analytics.Event(key, label);

        // The second library gets the label as a dictionary key with value 1: label "3" becomes
        // {"3": 1}.
        var dict = new Dictionary<string, object>();
        dict.Add(label, 1);

        TalkingDataGA.OnEvent(key, dict);
    }

    // 角色升级事件
    public static void reportPlayerLevel(int level)
    {
        Umeng.GA.SetUserLevel(level);
    }

    // 启动上报
    public static void doStartReport()
    {
        Umeng.GA.StartLevel("lv-0");
        TDGAMission.OnBegin("lv-0");

        reportUMEvent("Game_Play");
        // The label is the play count as text, here always 0.
        reportUMEvent("EnterLevel", "" + 0);
    }

    public static void doRestartReport(int playNums)
    {
        reportUMEvent("Game_Play");

        Umeng.GA.StartLevel("lv-" + playNums);
        TDGAMission.OnBegin("lv-" + playNums);

        reportUMEvent("EnterLevel", "" + playNums);
    }

    public static void doGameOverReport(int playNums, int KilledCount)
    {
        Umeng.GA.FinishLevel("lv-" + playNums);
        TDGAMission.OnCompleted("lv-" + playNums);

        // 离开关卡
        reportUMEvent("FinishLevel", "" + playNums);	// 离开场景以后的事件
        reportUMEvent("Kill_Num", "" + KilledCount);
    }

    public static void doExitGameReport()
    {

    }

    // 时间轴
    public static double ConvertDateTimeInt(System.DateTime time)
    {
        double seconds = 0;
        // The epoch in local time; subtraction ignores DateTime kind, so time is read as local:
        // one hour past the epoch in local time gives 3600.
        System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        seconds = (time - startTime).TotalSeconds;
        return seconds;
    }
}
