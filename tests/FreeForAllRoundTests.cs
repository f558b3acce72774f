/*
 * Plays the free-for-all mode through the host's scenes and typed commands, checking the start,
 * the player's controls, kills, respawns, the over screen and the counters saved in PlayerPrefs.
 * Tests start the map with StartMap, advance time with Run waits, read the screen text with Show,
 * and match analytics and app reports against Log. Kill deals a lethal hit from another
 * controller's pawn, and LiveBots filters the mode's bots to active, living ones. Several tests
 * seed PlayerPrefs first, because the play and kill counters, the auto-aim choice and the best
 * score carry from one start to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J3 free-for-all start, J4 player controls and J11 progression and game over (with their J15
/// reports), played through the start program's own scenes and typed commands.
/// </summary>
public class FreeForAllRoundTests : HostTestBase
{
    #region Helpers
    /// <summary>
    /// Builds a new list on each read, so a list taken earlier keeps the bots it had then.
    /// </summary>
    private static List<AISoldier> LiveBots { get { return Bots.Where(b => b.gameObject.activeSelf && b.IsAlive).ToList(); } }

    /// <summary>A lethal hit on that pawn, dealt by the other controller's pawn.</summary>
    private static void Kill(AController victim, AController killer)
    {
        // The killer's pawn object is the damage source, which lets the mode tell player kills
        // from bot kills in the tests below.
        victim.ControllTarget.TakeDamage(10000, killer.ControllTarget.gameObject, Vector3.zero, Vector3.zero);
    }
    #endregion

    #region Jobs
    [Fact]
    public void J3_FreeForAllStart_BotsAtSpawnPoints_Countdown_ThenTheTutorialPlayer()
    {
        StartMap("BtnModeFree", "Ann", 3);
        // Bot names must come from the name table copied beside the test binary.
        string[] names = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "TextAssets", "Names_Tbl.txt"));
        List<Vector3> spawns = UnityEngine.Object.FindObjectsOfType<SpawnPoint>().Select(s => s.transform.position).ToList();

        string screen = Show();
        Assert.Contains("text CountNum: 3", screen);
        // During the countdown there is no player yet, and only the four bots are live.
        Assert.Null(Player);
        Assert.Equal(4, LiveBots.Count);
        foreach (AISoldier bot in Bots)
        {
            Assert.Contains(bot.AiName, names);
            Assert.NotNull(bot.ControllPawn.CurrWeapon);
            // Each bot stands within 2 units of some spawn point.
            Assert.True(spawns.Min(s => Vector3.Distance(s, bot.Location)) < 2.0f, bot.AiName + " is not at a spawn point");
        }

        // The counter drops once a second; after 3.2 s in all it is gone and the player has
        // spawned.
        Run("wait 1");
        Assert.Contains("text CountNum: 2", Show());
        Run("wait 1");
        Assert.Contains("text CountNum: 1", Show());
        Run("wait 1.2");

        screen = Show();
        Assert.DoesNotContain("CountNum", screen);
        foreach (string shown in new[] { "text Money: 0 $", "text Score: 0", "stick StickMove", "stick StickAim", "button BtnSkill", "button BtnWeapon", "character Ann, team 0" })
        {
            Assert.Contains(shown, screen);
        }
        // The first play: the tutorial tables give pawn 1 (FlashBack) and weapon 11 (Shotgun).
        Assert.StartsWith("Pawn_FlashBack", Player.ControllPawn.name);
        Assert.StartsWith("Shotgun", Player.ControllPawn.CurrWeapon.name);
        Assert.True(spawns.Min(s => Vector3.Distance(s, Player.Location)) < 2.0f);
        // The begun-play counter is saved as 1 once this first play starts.
        Assert.Equal(1, PlayerPrefs.GetInt("TotalBegunPlayCount"));
        foreach (string report in new[] { "[analytics] Event PlayDifficulty {1=", "[analytics] StartLevel lv-0", "[analytics] OnBegin lv-0", "[analytics] Event Game_Play", "[analytics] Event EnterLevel _0" })
        {
            Assert.Contains(report, Log);
        }
        // The auto-aim toggle starts on, as saved: nothing to report.
        Assert.DoesNotContain("[analytics] Event UseAutoAiming", Log);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void J4_PlayerControls_Move_AimAndFire_AutoAimToggle_WeaponSwitch_Skill()
    {
        // Two plays already counted: the aim toggle shows on this third one.
        PlayerPrefs.SetInt("TotalBegunPlayCount", 2);
        StartMap("BtnModeFree", "Ann", 4);
        Run("wait 3.2");
        ACharacter pawn = Player.ControllPawn;

        Vector3 start = Player.Location;
        // One second of full right stick moves the player more than 2 units and leaves the pawn
        // facing right. Half a second after release it has drifted less than 0.3.
        Run("stick StickMove 1 0", "wait 1", "stick StickMove release");
        Vector3 moved = Player.Location;
        Assert.True(moved.x - start.x > 2.0f, "the move stick did not move the player");
        Run("wait 0.5");
        Assert.True(Vector3.Distance(moved, Player.Location) < 0.3f, "the player kept moving after release");
        Assert.True(pawn.HasFaceRight);
        // Held into the south wall (z -20 to -21), the player stops at it.
        Run("stick StickMove 0 -1", "wait 3", "stick StickMove release");
        // Three seconds held south leaves the player against the wall, with z between -20 and -19.
        Assert.InRange(Player.Location.z, -20.0f, -19.0f);

        int fired = pawn.AllWeaponFireCount;
        // Holding the aim stick left turns the pawn and fires; only the count's rise is checked,
        // not an exact number.
        Run("stick StickAim -1 0", "wait 1");
        Assert.False(pawn.HasFaceRight);
        Assert.True(pawn.AllWeaponFireCount > fired, "holding the aim stick did not fire");
        // After release and 0.1 s to settle, two more seconds add no shots.
        Run("stick StickAim release", "wait 0.1");
        fired = pawn.AllWeaponFireCount;
        Run("wait 2");
        Assert.Equal(fired, pawn.AllWeaponFireCount);

        int current = pawn.AllEquipWeapon.IndexOf(pawn.CurrWeapon);
        Assert.True(pawn.AllEquipWeapon.Count >= 2);
        Run("click BtnWeapon");
        // The switch moves to the next equipped weapon and wraps with the modulo: with two
        // weapons, index 1 goes back to 0.
        Assert.Same(pawn.AllEquipWeapon[(current + 1) % pawn.AllEquipWeapon.Count], pawn.CurrWeapon);
        Assert.Contains("[analytics] Event UseWeaponSwitch 3", Log);

        // With no skill points the skill button does nothing and reports nothing.
        Run("click BtnSkill");
        Assert.DoesNotContain("[analytics] Event UseSkill", Log);
        // F2 fills the skill points to 100; using the skill spends them all and reports the pawn's
        // avatar ID.
        Run("key F2");
        Assert.Equal(100f, Player.CurrentSkillPoint);
        Run("click BtnSkill");
        Assert.Equal(0f, Player.CurrentSkillPoint);
        Assert.Contains("[analytics] Event UseSkill " + pawn.AvatarID, Log);

        Assert.Contains("toggle AutoAim: on", Show());
        // Turning auto-aim off clears the flag, saves 0 and reports the change.
        Run("click AutoAim");
        Assert.False(Player.IsAutoAiming);
        Assert.Equal(0, PlayerPrefs.GetInt("UseAutoAiming"));
        Assert.Contains("[analytics] Event UseAutoAiming LV_3_0", Log);
        // The next start (with the cards, four plays counted) reads the saved choice.
        StartMap("BtnModeFree", "Ann", 4);
        // Clicking a card starts the countdown, and 3.2 s later the player spawns with the saved
        // toggle still off.
        Run("click Card1", "wait 3.2");
        Assert.Contains("toggle AutoAim: off", Show());
        Assert.False(Player.IsAutoAiming);
    }

    [Fact]
    public void J11_KillsAddBots_DeathShowsTheOverScreen_RestartKeepsMoney_RatingFromTheSecondGame()
    {
        StartMap("BtnModeFree", "Ann", 1);
        Run("wait 3.2", "key Alpha0", "key Alpha8");
        // Walks at the nearest bot and touches the aim stick again and again (auto-aim on), as a
        // weapon picked up on the way stops the fire, until the first kill.
        for (int i = 0; i < 60 && 0 == Mode.KilledAgentCount; i++)
        {
            // Heads for the nearest live bot with a unit stick vector, and stands still once
            // within 5 units of it.
            Vector3 to = LiveBots.OrderBy(b => Vector3.Distance(b.Location, Player.Location)).First().Location - Player.Location;
            to = to.magnitude > 5.0f ? to.normalized : Vector3.zero;
            // Stick values are formatted with the invariant culture so the command always gets a
            // dot; each round taps the aim stick for 0.25 s, at most 60 rounds.
            Run(string.Format(CultureInfo.InvariantCulture, "stick StickMove {0:0.00} {1:0.00}", to.x, to.z), "stick StickAim 0 1", "wait 0.25", "stick StickAim release");
        }
        Run("stick StickMove release", "key Alpha0");
        Assert.True(Mode.KilledAgentCount >= 1, "the player killed no bot");
        // Each player kill adds a bot and cuts the respawn period by 0.5 s, so one kill gives 5
        // bots and 4.5 s.
        Assert.Equal(4 + Mode.KilledAgentCount, Bots.Count);
        Assert.Equal(5.0f - 0.5f * Mode.KilledAgentCount, Mode.RegenerationTime);
        Assert.Equal(Mode.KilledAgentCount, PlayerPrefs.GetInt("TotalKilledAgentCount"));

        int score = Player.CurrentScore;
        int kills = Mode.KilledAgentCount;
        // The player dies to a bot, and two seconds later the over screen is up.
        Kill(Player, LiveBots[0]);
        Run("wait 2");
        string screen = Show();
        Assert.Contains("text OverScore: " + score, screen);
        Assert.Contains("text OverBest: BEST: " + score, screen);
        Assert.Contains("text OverKilled:  x " + kills, screen);
        // The play time shows as two two-digit fields.
        Assert.Matches(new Regex(@"text OverTime:  \d\d : \d\d"), screen);
        Assert.Contains("text NewRecordText: NEW RECORD!", screen);
        Assert.Contains("button BtnRestart", screen);
        // No rating button on this first game over; the second one below shows it.
        Assert.DoesNotContain("BtnRating", screen);
        Assert.Equal(score, PlayerPrefs.GetInt("BestScore_FreeAll"));
        Assert.Contains("[analytics] Event NewRecord 1", Log);
        Assert.Contains("[analytics] FinishLevel lv-0", Log);
        Assert.Contains("[analytics] Event Kill_Num " + kills, Log);

        // Money is read before the restart and must survive it.
        int kept = Player.CurrentMoneys;
        Run("click BtnRestart");
        Assert.Contains("button Card1", Show());
        // The card's pawn label is read before the click, to check the pawn that spawns.
        string card = GameObject.Find("Card1Pawn").GetComponent<Text>().text;
        Run("click Card1", "wait 1");
        // Clicking the card starts the countdown, which reads 2 one second later.
        Assert.Contains("text CountNum: 2", Show());
        Run("wait 2.2");
        Assert.StartsWith("Pawn_" + card, Player.ControllPawn.name);
        Assert.True(Player.IsAlive);
        Assert.Equal(kept, Player.CurrentMoneys);
        Assert.Contains("text Money: " + kept + " $", Show());
        Assert.Contains("[analytics] StartLevel lv-1", Log);

        Kill(Player, LiveBots[0]);
        Run("wait 2");
        screen = Show();
        Assert.Contains("text OverBest: BEST: " + score, screen);
        Assert.DoesNotContain("NewRecordText", screen);
        Assert.Contains("button BtnRating", screen);
        Run("click BtnRating");
        // The rating button opens a store link, reported in the app log and in analytics.
        Assert.Contains("[app] open URL https://play.google.com/store/apps/details?id=com.privifen.shooter", Log);
        Assert.Contains("[analytics] Event UseOpenURL 2", Log);

        // The next run reads the saved counters.
        StartMap("BtnModeFree", "Ann", 1);
        // Two plays were begun, and the saved kill counter holds only the first game's kills,
        // since the second game had none.
        Assert.Equal(2, Mode.TotalBegunPlayCount);
        Assert.Equal(kills, Mode.TotalKilledAgentCount);
    }
    #endregion

    #region Rules
    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    public void CharacterCards_ShowOnceThreePlaysAreCounted_AndTheClickedCardGivesItsPawn(int countedPlays)
    {
        PlayerPrefs.SetInt("TotalBegunPlayCount", countedPlays);
        StartMap("BtnModeFree", "Ann", 2);
        string screen = Show();
        string pawn;
        // Below three counted plays no cards show, and the countdown starts at once.
        if (countedPlays < 3)
        {
            Assert.DoesNotContain("Card1", screen);
            Assert.Contains("text CountNum: 3", screen);
            // The tutorial table's pawn for the third play: 3 (Sheild).
            pawn = "Sheild";
        }
        else
        {
            Assert.DoesNotContain("CountNum", screen);
            Assert.Contains("button Card3", screen);
            // The card's label names the pawn the click must give.
            pawn = GameObject.Find("Card3Pawn").GetComponent<Text>().text;
            Run("click Card3");
        }
        Run("wait 3.2");
        Assert.StartsWith("Pawn_" + pawn, Player.ControllPawn.name);
        // Either way the saved counter goes up by one.
        Assert.Equal(countedPlays + 1, PlayerPrefs.GetInt("TotalBegunPlayCount"));
    }

    [Fact]
    public void PlayerKills_ShortenTheRespawnPeriod_AndDeadBotsComeBackOnePerPeriod()
    {
        StartMap("BtnModeFree", "Ann", 5);
        Run("wait 3.2");
        // Two player kills give 6 bots and a 4 s period (5 minus 2 × 0.5), and the dead bots are
        // deactivated.
        List<AISoldier> dead = LiveBots.Take(2).ToList();
        foreach (AISoldier bot in dead)
        {
            Kill(bot, Player);
        }
        Run("wait 1.1");
        Assert.Equal(6, Bots.Count);
        Assert.Equal(4.0f, Mode.RegenerationTime);
        Assert.All(dead, b => Assert.False(b.gameObject.activeSelf));

        // The loop's first period (5 s from the map start) brings back one, the next (now 4 s) the other.
        Run("wait 0.8");
        // At 5.1 s after the map start (3.2 + 1.1 + 0.8), the first period has passed and one dead
        // bot is back.
        Assert.Single(dead, b => b.gameObject.activeSelf && b.IsAlive);
        Run("wait 3.5");
        // At 8.6 s the next period, due at 5 + 4 = 9 s, has not come.
        Assert.Single(dead, b => b.gameObject.activeSelf);
        Run("wait 0.5");
        // At 9.1 s both have returned alive.
        Assert.All(dead, b => Assert.True(b.gameObject.activeSelf && b.IsAlive));
    }

    [Fact]
    public void ADeadDog_LeavesTheControllerList_AndGoesBackToThePool()
    {
        StartMap("BtnModeFree", "Ann", 8);
        Run("wait 3.2");
        Kill(LiveBots[0], Player);
        Run("wait 1.1");
        // The bot added by the kill is the fifth, on pawn 4: SummonDog.
        AISoldier summoner = Bots.Last();
        Assert.NotNull(summoner.GetComponent<Skill_SummonDog>());
        // Full skill points let UseQSkill run at once and report success.
        summoner.CurrentSkillPoint = 100f;
        Assert.True(summoner.UseQSkill());
        // The summoned dog is the only monster among the mode's controllers.
        AIMonster dog = Mode.AllControllers.OfType<AIMonster>().Single();
        Run("wait 0.1");

        Kill(dog, Player);
        // 0.8 s after the kill the dog has left the controller list and is inactive.
        Run("wait 0.8");
        Assert.DoesNotContain(dog, Mode.AllControllers);
        Assert.False(dog.gameObject.activeSelf);
    }

    [Fact]
    public void BotKills_AddNoBot_AndPlayerKillsStopAddingAtTheCap_WithTheRespawnPeriodFloorOfOneSecond()
    {
        StartMap("BtnModeFree", "Ann", 6);
        Run("wait 3.2");
        List<AISoldier> bots = LiveBots;
        // A bot killing a bot changes nothing: still 4 bots, a 5 s period and no player kill
        // counted.
        Kill(bots[0], bots[1]);
        Run("wait 1.1");
        Assert.Equal(4, Bots.Count);
        Assert.Equal(5.0f, Mode.RegenerationTime);
        Assert.Equal(0, Mode.KilledAgentCount);

        // The invincible player survives the rounds of kills.
        Player.ControllPawn.IsInvincible = true;
        // Up to twelve rounds of killing every live bot, each followed by 1.1 s, ending once 30
        // kills are counted.
        for (int round = 0; round < 12 && Mode.KilledAgentCount < 30; round++)
        {
            foreach (AISoldier bot in LiveBots)
            {
                Kill(bot, Player);
            }
            Run("wait 1.1");
        }
        // The bot count stops at 31, 27 added to the first 4, however many more kills follow. The
        // period holds its 1 s floor, which 5 − 0.5 × 8 already reaches after eight kills.
        Assert.True(Mode.KilledAgentCount > 27);
        Assert.Equal(31, Bots.Count);
        Assert.Equal(1.0f, Mode.RegenerationTime);
        Assert.Equal(Mode.KilledAgentCount, PlayerPrefs.GetInt("TotalKilledAgentCount"));
    }

    [Fact]
    public void OverScreen_KeepsTheSavedBest_AndShowsNoBadge_WhenTheBestIsNotBeaten()
    {
        // A saved best of 1000, which one kill's score here stays under.
        PlayerPrefs.SetInt("BestScore_FreeAll", 1000);
        StartMap("BtnModeFree", "Ann", 7);
        Run("wait 3.2");
        Kill(LiveBots[0], Player);
        Run("wait 1.1");
        int score = Player.CurrentScore;
        Assert.True(score > 0);
        // Killing the player brings up the over screen after 2 s, with this game's score and kill
        // count.
        Kill(Player, LiveBots[0]);
        Run("wait 2");

        string screen = Show();
        Assert.Contains("text OverScore: " + score, screen);
        // The saved best is kept and shown, with no badge and no record report.
        Assert.Contains("text OverBest: BEST: 1000", screen);
        Assert.Contains("text OverKilled:  x 1", screen);
        Assert.DoesNotContain("NewRecordText", screen);
        Assert.DoesNotContain("[analytics] Event NewRecord", Log);
        Assert.Equal(1000, PlayerPrefs.GetInt("BestScore_FreeAll"));
    }
    #endregion
}
