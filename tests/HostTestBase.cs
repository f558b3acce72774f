using System;
using System.IO;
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

    /// <summary>What the console printed so far.</summary>
    protected string Log { get { return output.ToString(); } }
}
