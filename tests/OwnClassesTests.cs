/*
 * Checks rules of the project's helper classes: Messenger dispatch by name and signature,
 * RegulatorTimer rates, MonoEnhance delayed actions and MathUtility angles. Tests that read game
 * time call Engine.Reset first and move time with Engine.Step or Engine.Advance, so Time.time
 * starts from the same point in each. Messenger's tables are static, so its test clears them
 * before and between checks.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the project's own helper classes that the game's jobs rest on.
/// </summary>
public class OwnClassesTests
{
    #region Helpers

    /// <summary>
    /// Starts MonoEnhance's delayed actions the way the game's components do.
    /// </summary>
    public class DelayProbe : MonoEnhance
    {
        public List<string> Log = new List<string>();

        /// <summary>
        /// The first call passes two actions and the second passes one; the test expects begin
        /// logged at once, then end and done only after the delay.
        /// </summary>
        public void StartDelays(float dTime)
        {
            // Time.time is logged with two decimals so the test can read back when each action
            // ran.
            StartCoroutine(doDelayAction(dTime, () => Log.Add("begin@" + Time.time.ToString("0.00")),
                () => Log.Add("end@" + Time.time.ToString("0.00"))));
            StartCoroutine(doDelayAction(dTime, () => Log.Add("done@" + Time.time.ToString("0.00"))));
        }
    }

    #endregion

    [Fact]
    public void Messenger_DispatchesByName_AndRemoveAllListenerClearsPlainAndGenericTables()
    {
        // Listener tables are static, so clearing them first keeps listeners from other tests out
        // of the log.
        Messenger.RemoveAllListener();
        List<string> log = new List<string>();
        Messenger.AddListener("A", () => log.Add("A1"));
        Messenger.AddListener("A", () => log.Add("A2"));
        Messenger.AddListener("B", () => log.Add("B"));
        Messenger<int>.AddListener("A", (int n) => log.Add("A<int>" + n));
        Messenger<string, int>.AddListener("A", (string s, int n) => log.Add("A<string,int>" + s + n));

        // Listeners run in the order added (A1 then A2), and each Messenger signature keeps its
        // own table: the int broadcast on B doesn't reach the plain B listener, and a name nobody
        // listens to does nothing.
        Messenger.Broadcast("A");
        Messenger<int>.Broadcast("A", 7);
        Messenger<string, int>.Broadcast("A", "x", 2);
        Messenger.Broadcast("NoListener");
        Messenger<int>.Broadcast("B", 1);
        Assert.Equal(new[] { "A1", "A2", "A<int>7", "A<string,int>x2" }, log);

        log.Clear();
        // One RemoveAllListener call must empty the plain table and the int and string,int tables
        // alike.
        Messenger.RemoveAllListener();
        Messenger.Broadcast("A");
        Messenger.Broadcast("B");
        Messenger<int>.Broadcast("A", 7);
        Messenger<string, int>.Broadcast("A", "x", 2);
        Assert.Empty(log);
    }

    [Fact]
    public void RegulatorTimer_IsReadyAboutNTimesPerSecondOfGameTime()
    {
        Engine.Reset();
        RegulatorTimer four = new RegulatorTimer(4);
        RegulatorTimer one = new RegulatorTimer(1);
        RegulatorTimer never = new RegulatorTimer(0);
        int countFour = 0, countOne = 0, countNever = 0;
        // The loop steps the engine through 10 s of game time; at 4 and 1 per second the expected
        // counts are about 40 and 10, allowing one either way for frame edges, and a rate of 0 is
        // never ready.
        while (Time.time < 10f)
        {
            if (four.IsReady()) countFour++;
            if (one.IsReady()) countOne++;
            if (never.IsReady()) countNever++;
            Engine.Step();
        }
        Assert.InRange(countFour, 39, 41);
        Assert.InRange(countOne, 9, 11);
        Assert.Equal(0, countNever);
    }

    [Fact]
    public void MonoEnhance_DoDelayAction_RunsBeginAtOnceAndEndAfterTheDelay()
    {
        Engine.Reset();
        DelayProbe probe = new GameObject("probe").AddComponent<DelayProbe>();
        probe.StartDelays(0.5f);
        Assert.Equal(new[] { "begin@0.00" }, probe.Log);

        // At 0.4 s the 0.5 s delay hasn't passed; after another 0.2 s (0.6 s in all) both delayed
        // actions have run, stamped between 0.48 and 0.56.
        Engine.Advance(0.4f);
        Assert.Equal(new[] { "begin@0.00" }, probe.Log);

        Engine.Advance(0.2f);
        Assert.Equal(3, probe.Log.Count);
        Assert.Equal("begin@0.00", probe.Log[0]);
        foreach (string entry in probe.Log.GetRange(1, 2))
        {
            float at = float.Parse(entry.Substring(entry.IndexOf('@') + 1), System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(at, 0.48f, 0.56f);
        }
        Assert.Contains(probe.Log, e => e.StartsWith("end@"));
        Assert.Contains(probe.Log, e => e.StartsWith("done@"));
    }

    [Fact]
    public void MathUtility_GetAngle_IsIn0To180ForLeftwardDirectionsOnly()
    {
        // Every direction with negative x, even the nearly forward -0.01, must clamp into (0,
        // 180]; the mirrored positive-x directions must fall outside it.
        Vector3[] leftward = { new Vector3(-1f, 0f, 0f), new Vector3(-1f, 0f, 1f), new Vector3(-1f, 0f, -1f), new Vector3(-0.01f, 0f, 1f) };
        foreach (Vector3 dir in leftward)
        {
            float angle = MathUtility.ClampAngle(MathUtility.GetAngle(dir));
            Assert.True(angle > 0f && angle <= 180f, dir + " gave " + angle);
        }
        Vector3[] rightward = { new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 1f), new Vector3(1f, 0f, -1f), new Vector3(0.01f, 0f, 1f) };
        foreach (Vector3 dir in rightward)
        {
            float angle = MathUtility.ClampAngle(MathUtility.GetAngle(dir));
            Assert.False(angle > 0f && angle <= 180f, dir + " gave " + angle);
        }
        // Straight left gives 90 from GetAngle itself, checked to three decimals without clamping.
        Assert.Equal(90f, MathUtility.GetAngle(new Vector3(-1f, 0f, 0f)), 3);
    }
}
