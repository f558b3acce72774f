using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the game through the start program's own session: saved values in a temp file, the console
/// captured, the engine reset after each test.
/// </summary>
public abstract class HostTestBase : IDisposable
{
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), "hosttests_prefs.txt");
    private readonly TextWriter oldOut = Console.Out;
    protected readonly StringWriter output = new StringWriter();
    protected Session session;

    protected HostTestBase()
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

    /// <summary>Boots the game to the menu.</summary>
    protected Session StartGame()
    {
        session = new Session();
        session.Start();
        return session;
    }

    /// <summary>Boots, types the name and taps the mode button; the map is loaded on return.</summary>
    protected Session StartMap(string modeButton, string playerName = "Ann", int seed = 1)
    {
        StartGame();
        UnityEngine.Random.InitState(seed);
        Run("type InputName " + playerName, "click " + modeButton);
        return session;
    }

    /// <summary>Runs typed commands, one each.</summary>
    protected void Run(params string[] commands)
    {
        foreach (string c in commands) session.Execute(c);
    }

    protected static string SceneName { get { return SceneManager.GetActiveScene().name; } }

    protected static GameMode Mode { get { return GameManager.Instance.thisGMode; } }

    protected static AIPlayer Player { get { return GameManager.Instance.thisPlayer; } }

    protected static List<AISoldier> Bots { get { return Mode.AllControllers.OfType<AISoldier>().ToList(); } }

    /// <summary>Runs `show` and answers only what it printed.</summary>
    protected string Show()
    {
        int from = Log.Length;
        Run("show");
        return Log.Substring(from);
    }

    /// <summary>What the console printed so far.</summary>
    protected string Log { get { return output.ToString(); } }
}
