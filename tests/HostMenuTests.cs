/*
 * Drives the start program through a Session and checks the boot path and the menu by scene name,
 * the captured console log, PlayerPrefs and GameObjects found by name. Each test boots again
 * through StartGame or StartMap, and the base class resets the engine and saved values on dispose,
 * so no test relies on state left by another. Menu input is typed strings such as type, click,
 * show and key, run by Session.Execute.
 */
using System.Collections.Generic;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J1 Boot and J2 Menu, played through the start program's own scenes and typed commands.
/// </summary>
public class HostMenuTests : HostTestBase
{
    [Fact]
    public void Boot_LoadsTheMenu_AndUmengManagerSurvivesTheLoads()
    {
        // As in a fresh process, the reports are not started yet.
        typeof(Singleton<GameAnalyticsReport>).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        StartGame();

        Assert.Equal("MenuScene", SceneName);
        string log = Log;
        Assert.Contains("[scene] Loader", log);
        Assert.Contains("[scene] MenuScene", log);
        // Loader and MenuScene both load, yet each analytics start line must appear exactly once
        // among the log lines, so a second start on the later scene fails the test.
        foreach (string once in new[] { "[analytics] StartWithAppKeyAndChannelId", "[analytics] OnStart", "[analytics] Event Open_Times" })
        {
            Assert.Single(log.Split('\n'), l => l.StartsWith(once));
        }
        // The loader object is gone once its scene is replaced, while UmengManager is still
        // present with its component.
        Assert.Null(GameObject.Find("Loader"));
        GameObject umeng = GameObject.Find("UmengManager");
        Assert.NotNull(umeng);
        Assert.NotNull(umeng.GetComponent<UmengManager>());
        Assert.Equal(0, Engine.ErrorCount);

        // The engine tells the pause state: running once at start, then each pause and resume.
        Engine.SendToAll("OnApplicationPause", false);
        // A false pause means running, so no onPause line is expected yet; true must make onPause
        // the last line printed.
        Assert.DoesNotContain("[analytics] onPause", Log);
        Engine.SendToAll("OnApplicationPause", true);
        Assert.EndsWith("[analytics] onPause", Log.TrimEnd());
    }

    [Fact]
    public void Menu_PrefillsTheSavedName()
    {
        PlayerPrefs.SetString("PreviousName", "Ann");
        Session session = StartGame();

        Assert.Equal("Ann", GameObject.Find("InputName").GetComponent<InputField>().text);
        session.Execute("show");
        Assert.Contains("field InputName: Ann", Log);
        Assert.Contains("button BtnModeFree", Log);
        Assert.Contains("button BtnModeDota", Log);
    }

    [Fact]
    public void Menu_OneLetterName_StaysOnTheMenu()
    {
        Session session = StartGame();

        // A one-letter name is refused by both mode buttons: the scene stays the menu and no
        // PreviousName is saved.
        session.Execute("type InputName A");
        session.Execute("click BtnModeFree");
        session.Execute("click BtnModeDota");

        Assert.Equal("MenuScene", SceneName);
        Assert.False(PlayerPrefs.HasKey("PreviousName"));
    }

    [Fact]
    public void Menu_FreeForAllButton_LoadsOneOfItsTwoMaps_AndSavesTheName()
    {
        HashSet<string> maps = new HashSet<string>();
        // Each seed fixes UnityEngine.Random before the click, so the map pick is repeatable;
        // across eight seeds both maps are expected.
        for (int seed = 1; seed <= 8; seed++)
        {
            StartMap("BtnModeFree", "Ann", seed);
            maps.Add(SceneName);
            Assert.Equal("Ann", PlayerPrefs.GetString("PreviousName"));
        }

        // Subset keeps the picks to the two free-for-all maps, and the count of 2 shows both were
        // reached.
        Assert.Subset(new HashSet<string> { "Map_FreeAll_ICE", "Map_FreeAll_Desert" }, maps);
        Assert.Equal(2, maps.Count);
    }

    [Fact]
    public void Menu_DotaButton_LoadsMapDota_AndUmengManagerSurvives()
    {
        Session session = StartGame();
        GameObject umeng = GameObject.Find("UmengManager");

        session.Execute("type InputName Bob");
        session.Execute("click BtnModeDota");

        Assert.Equal("Map_Dota", SceneName);
        // Same checks that the object found before the map load is the very instance found after
        // it.
        Assert.Same(umeng, GameObject.Find("UmengManager"));
    }

    [Fact]
    public void Menu_BackKey_RequestsQuit_AndEndsTheSession()
    {
        Session session = StartGame();

        // An unknown name only prints a host message; the session keeps running.
        session.Execute("click NoSuchButton");
        Assert.Contains("[host] no active object named NoSuchButton", Log);
        Assert.False(session.Finished);

        // Execute returns false when the session should stop; here Escape also requests quit and
        // logs the analytics end.
        bool goOn = session.Execute("key Escape");

        Assert.False(goOn);
        Assert.True(Application.QuitRequested);
        Assert.True(session.Finished);
        Assert.Contains("[analytics] OnEnd", Log);
        Assert.Contains("[app] quit", Log);
    }
}
