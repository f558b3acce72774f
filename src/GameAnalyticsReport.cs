/*
 * Forwards game events to Umeng, TalkingData and Unity Analytics through one singleton. InitReport
 * must run first: it starts both SDKs once, creates the TalkingData account from the device ID and
 * logs an open event. Until then most methods return without sending anything. The two
 * reportUMEvent overloads fan one event out to all three services, and the public do* methods
 * build event names and labels from their arguments and the game mode's TotalBegunPlayCount. Level
 * start, restart and game over use "lv-" names so that begin and completion calls pair up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameAnalyticsReport : Singleton<GameAnalyticsReport> {
    /// <summary>
    /// Static and set by InitReport; doGameOverReport uses it to set the account level.
    /// </summary>
    protected static TDGAAccount account = null;

    /// <summary>
    /// Guards almost every method, and is set before the SDK calls so a second InitReport returns
    /// at once.
    /// </summary>
    protected bool isInit = false;

    protected string currMode;

    public GameAnalyticsReport()
        : base() {
    }

    public void InitReport() {
        if( isInit ) return;

        isInit = true;

        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "GP");
        Umeng.Analytics.SetCheckDevice(false);

        // Talking GA report
        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "GP");
        account = TDGAAccount.SetAccount(TalkingDataGA.GetDeviceId());

        reportUMEvent("Open_Times");
    }

    /// <summary>
    /// Reached through doExitGameReport, and only ends the TalkingData session.
    /// </summary>
    void DestroyReport() {
        if( !isInit ) return;

        TalkingDataGA.OnEnd();
    }


    public void SetCurrMode(string mode) {
        if( !isInit ) return;

        currMode = mode;
    }

    #region	Base UM Report
    protected void reportUMEvent(string eventName) {
        if( !isInit ) return;

        Umeng.Analytics.Event(eventName);
        TalkingDataGA.OnEvent(eventName, null);
        UnityEngine.Analytics.Analytics.CustomEvent(eventName);
    }

    /// <summary>
    /// The label is a Umeng event label but becomes a parameter name with value 1 for TalkingData
    /// and Unity, e.g. ("UseSkill", "LV_3") sends {"LV_3": 1}.
    /// </summary>
    protected void reportUMEvent(string key, string label) {
        if( !isInit ) return;

        Umeng.Analytics.Event(key, label);

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(label, 1);
        TalkingDataGA.OnEvent(key, parameters);

        UnityEngine.Analytics.Analytics.CustomEvent(key, parameters);
    }
    #endregion

    public void reportPlayerLevel(int level) {
        if( !isInit ) return;

        Umeng.GA.SetUserLevel(level);
    }

    public void doAdjustDifficultyReport(int Diff) {
        if( !isInit ) return;

        // Only the first ten plays are sent; the attribute key is the play count and the value is
        // the difficulty, e.g. play 3 at difficulty 2 gives {"3": "2"}.
        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;

        if( playCount <= 10 ) {
            string eveKey = "PlayDifficulty";
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add(string.Empty + playCount, string.Empty + Diff);

            Umeng.Analytics.Event(eveKey, attributes);
        }
    }

    public void doOpenURLReport() {
        if( !isInit ) return;

        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;

        reportUMEvent("UseOpenURL", string.Empty + playCount);
    }

    public void doUseSkillReport(int pawnID) {
        if( !isInit ) return;

        // Two events go under the same key, one labelled with the pawn ID and one with the play
        // count, e.g. pawn 5 on play 3 gives "5" and "LV_3".
        reportUMEvent("UseSkill", string.Empty + pawnID);

        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;
        reportUMEvent("UseSkill", "LV_" + playCount);
    }

    public void doWeaponSwitch() {
        if( !isInit ) return;

        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;

        reportUMEvent("UseWeaponSwitch", string.Empty + playCount);
    }

    public void doAimingReport(string val) {
        if( !isInit ) return;

        reportUMEvent("UseAutoAiming", val);

        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;
        // Combines play count and value, e.g. play 3 with "A" gives "LV_3_A".
        reportUMEvent("UseAutoAiming", "LV_" + playCount + "_" + val);
    }

    public void doNewRecordReport() {
        if( !isInit ) return;

        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;

        reportUMEvent("NewRecord", string.Empty + playCount);
    }

    public void doWeaponModifierReport(string label) {
        if( !isInit ) return;

        reportUMEvent("WeaponModifier", label);

        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;
        reportUMEvent("WeaponModifier", "LV_" + playCount);
    }

    public void doUseWeaponModifierReport() {
        if( !isInit ) return;

        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;

        reportUMEvent("UseWeaponModifier", string.Empty + playCount);
    }

    public void doStartReport() {
        if( !isInit ) return;

        // The first level is always named "lv-0"; later ones take playNums in doRestartReport, and
        // doGameOverReport builds its FinishLevel and OnCompleted names the same way so they match
        // the begin calls.
        Umeng.GA.StartLevel("lv-" + 0);

        TDGAMission.OnBegin("lv-" + 0);

        reportUMEvent("Game_Play");
        reportUMEvent("EnterLevel", "_" + 0);
    }

    public void doReport_HitAndKilled(int HitCount, int FireCount, int KilledCount) {
        // Runs without the isInit check. A FireCount of 0 reports 0; e.g. 3 hits of 4 shots gives
        // 75.
        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;
        // As in doAdjustDifficultyReport, only the first ten plays report this breakdown.
        if( playCount <= 10 ) {
            string eveKey = "HitAndKilled";
            float hitPercent = Mathf.RoundToInt(((float)HitCount / Mathf.Max(1, FireCount)) * 100f);

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("Killed", string.Empty + KilledCount);
            attributes.Add("Hited", string.Empty + hitPercent);

            Umeng.Analytics.Event(eveKey, attributes);
        }
    }

    public void doReport_FirearmHitAndFire(string fname, int HitCount, int FireCount, int KilledCount) {
        int playCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;
        // Unity names instantiated objects with a "(Clone)" suffix; stripping it, e.g.
        // "Rifle(Clone)" to "Rifle", groups copies under one name.
        string acceptName = fname.Clone() as string;
        acceptName = acceptName.Replace("(Clone)", string.Empty);
        if( playCount <= 10 ) {
            float hitPercent = Mathf.RoundToInt(((float)HitCount / Mathf.Max(1, FireCount)) * 100f);

            Debug.Log(string.Format("{0} - {1} - {2}", acceptName, fname, hitPercent));

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("Killed", string.Empty + KilledCount);
            attributes.Add("Hited", string.Empty + hitPercent);

            // The weapon's name itself is the Umeng event key, and this call is not gated by
            // isInit; the UseFirearms event below still is, through reportUMEvent.
            Umeng.Analytics.Event(acceptName, attributes);
        }

        reportUMEvent("UseFirearms", acceptName);
    }

    public void doRestartReport(int playNums) {
        if( !isInit ) return;

        reportUMEvent("Game_Play");

        Umeng.GA.StartLevel("lv-" + playNums);

        TDGAMission.OnBegin("lv-" + playNums);

        reportUMEvent("EnterLevel", "_" + playNums);
    }

    public void doGameOverReport(int playNums, int KilledCount, int TotalKilledCount) {
        if( !isInit ) return;

        Umeng.GA.FinishLevel("lv-" + playNums);
        // Total kills, not the play number, serve as the user level in both Umeng and the
        // TalkingData account.
        Umeng.GA.SetUserLevel(TotalKilledCount);

        TDGAMission.OnCompleted("lv-" + playNums);

        account.SetLevel(TotalKilledCount);

        reportUMEvent("FinishLevel", string.Empty + playNums);
        reportUMEvent("Kill_Num", string.Empty + KilledCount);
    }

    public void doExitGameReport() {
        DestroyReport();
    }

    /// <summary>
    /// Returns fractional seconds between time and the Unix epoch taken in the current time zone,
    /// so earlier times give negative values.
    /// </summary>
    public static double ConvertDateTimeInt(System.DateTime time) {
        double seconds = 0;
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        seconds = (time - startTime).TotalSeconds;
        return seconds;
    }
}
