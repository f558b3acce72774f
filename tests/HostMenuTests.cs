using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J1 Boot and J2 Menu, played through the start program's own scenes and typed commands.
/// </summary>
public class HostMenuTests : IDisposable
{
    #region Helpers

    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), "hostmenutests_prefs.txt");
    private readonly TextWriter oldOut = Console.Out;
    private readonly StringWriter output = new StringWriter();

    public HostMenuTests()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        PlayerPrefs.DeleteAll();
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(oldOut);
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        File.Delete(prefsFile);
    }

    private static Session startGame()
    {
        Session session = new Session();
        session.Start();
        return session;
    }

    private static string scene()
    {
        return SceneManager.GetActiveScene().name;
    }

    #endregion

    [Fact]
    public void Boot_LoadsTheMenu_AndUmengManagerSurvivesTheLoads()
    {
        startGame();

        Assert.Equal("MenuScene", scene());
        string log = output.ToString();
        Assert.Contains("[scene] Loader", log);
        Assert.Contains("[scene] MenuScene", log);
        Assert.Contains("[analytics] Event Open_Times", log);
        Assert.Null(GameObject.Find("Loader"));
        GameObject umeng = GameObject.Find("UmengManager");
        Assert.NotNull(umeng);
        Assert.NotNull(umeng.GetComponent<UmengManager>());
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void Menu_PrefillsTheSavedName()
    {
        PlayerPrefs.SetString("PreviousName", "Ann");
        Session session = startGame();

        Assert.Equal("Ann", GameObject.Find("InputName").GetComponent<InputField>().text);
        session.Execute("show");
        Assert.Contains("field InputName: Ann", output.ToString());
        Assert.Contains("button BtnModeFree", output.ToString());
        Assert.Contains("button BtnModeDota", output.ToString());
    }

    [Fact]
    public void Menu_OneLetterName_StaysOnTheMenu()
    {
        Session session = startGame();

        session.Execute("type InputName A");
        session.Execute("click BtnModeFree");
        session.Execute("click BtnModeDota");

        Assert.Equal("MenuScene", scene());
        Assert.False(PlayerPrefs.HasKey("PreviousName"));
    }

    [Fact]
    public void Menu_FreeForAllButton_LoadsOneOfItsTwoMaps_AndSavesTheName()
    {
        HashSet<string> maps = new HashSet<string>();
        for (int seed = 1; seed <= 8; seed++)
        {
            Session session = startGame();
            UnityEngine.Random.InitState(seed);
            session.Execute("type InputName Ann");
            session.Execute("click BtnModeFree");
            maps.Add(scene());
            Assert.Equal("Ann", PlayerPrefs.GetString("PreviousName"));
        }

        Assert.Subset(new HashSet<string> { "Map_FreeAll_ICE", "Map_FreeAll_Desert" }, maps);
        Assert.Equal(2, maps.Count);
    }

    [Fact]
    public void Menu_DotaButton_LoadsMapDota_AndUmengManagerSurvives()
    {
        Session session = startGame();
        GameObject umeng = GameObject.Find("UmengManager");

        session.Execute("type InputName Bob");
        session.Execute("click BtnModeDota");

        Assert.Equal("Map_Dota", scene());
        Assert.Same(umeng, GameObject.Find("UmengManager"));
    }

    [Fact]
    public void Menu_BackKey_RequestsQuit_AndEndsTheSession()
    {
        Session session = startGame();

        session.Execute("click NoSuchButton");
        Assert.Contains("[host] no active object named NoSuchButton", output.ToString());
        Assert.False(session.Finished);

        bool goOn = session.Execute("key Escape");

        Assert.False(goOn);
        Assert.True(Application.QuitRequested);
        Assert.True(session.Finished);
        Assert.Contains("[app] quit", output.ToString());
    }
}
