using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J7 bots, J10 skills, J13 navigation, J14 cheat keys and J16 small effects, played through the
/// start program's own scenes and typed commands, then the rules they rest on.
/// </summary>
public class BotsSkillsTests : HostTestBase
{
    #region Helpers
    private static GameMode Mode { get { return GameManager.Instance.thisGMode; } }

    private static AIPlayer Player { get { return GameManager.Instance.thisPlayer; } }

    private static List<AISoldier> Bots { get { return Mode.AllControllers.OfType<AISoldier>().ToList(); } }

    /// <summary>Runs `show` and answers only what it printed.</summary>
    private string Show()
    {
        int from = Log.Length;
        Run("show");
        return Log.Substring(from);
    }

    /// <summary>A hit of that much damage on the pawn, dealt by the other controller's pawn.</summary>
    private static void Hit(AController victim, AController by, int damage)
    {
        victim.ControllTarget.TakeDamage(damage, by.ControllTarget.gameObject, Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// A free-for-all game from the third play on, begun with the character card that shows that
    /// skill (the first seed from 1 whose cards show it), with every bot held still.
    /// </summary>
    private void PlayPawn(string skill)
    {
        PlayerPrefs.SetInt("TotalBegunPlayCount", 3);
        for (int seed = 1; ; seed++)
        {
            StartMap("BtnModeFree", "Ann", seed);
            Text card = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name.EndsWith("Pawn") && t.text == skill);
            if (null != card)
            {
                Run("click " + card.name.Substring(0, 5), "wait 3.2");
                break;
            }
        }
        Assert.StartsWith("Pawn_" + skill, Player.ControllPawn.name);
        foreach (AISoldier bot in Bots)
        {
            bot.IsPauseAI = true;
            bot.StopMovement();
        }
    }

    /// <summary>The goals at the front of a composite goal, outermost first.</summary>
    private static List<string> FrontGoals(AIGoalComposite goal)
    {
        List<string> chain = new List<string>();
        FieldInfo field = typeof(AIGoalComposite).GetField("subGoals", BindingFlags.Instance | BindingFlags.NonPublic);
        for (List<AIGoalBase> subs = (List<AIGoalBase>)field.GetValue(goal); subs.Count > 0; )
        {
            chain.Add(subs[0].GetType().Name);
            AIGoalComposite inner = subs[0] as AIGoalComposite;
            if (null == inner)
            {
                break;
            }
            subs = (List<AIGoalBase>)field.GetValue(inner);
        }
        return chain;
    }

    private static AIAgent.NoticedTarget Noticed(AIAgent bot, AController other)
    {
        IDictionary list = (IDictionary)typeof(AIAgent).GetField("NoticedList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bot);
        return (AIAgent.NoticedTarget)list[other];
    }

    private static float Flat(Vector3 a, Vector3 b)
    {
        return (a - b).Size2D();
    }
    #endregion

    #region Jobs
    [Theory]
    [InlineData(1)][InlineData(2)][InlineData(3)][InlineData(4)][InlineData(5)][InlineData(6)][InlineData(7)][InlineData(8)][InlineData(9)][InlineData(10)][InlineData(11)][InlineData(12)][InlineData(13)][InlineData(14)][InlineData(15)][InlineData(16)][InlineData(17)][InlineData(18)][InlineData(19)][InlineData(20)][InlineData(21)][InlineData(22)][InlineData(23)][InlineData(24)]
    public void J7_Bots_Roam_SpotAndShootThePlayer_BuyUpgrades_CastSkills_AndGetHarderPerThreeKills(int seed)
    {
        // Saved history: one play and five kills give the base level 4 (Insane) on this second play.
        PlayerPrefs.SetInt("TotalBegunPlayCount", 1);
        PlayerPrefs.SetInt("TotalKilledAgentCount", 5);
        StartMap("BtnModeFree", "Ann", seed);
        List<AISoldier> bots = Bots;
        // With nothing in sight the bots roam (explore to a waypoint or wander) or go for a pickup.
        List<Vector3> spawned = bots.Select(b => b.Location).ToList();
        Run("wait 0.5");
        Assert.All(bots, b => Assert.Contains(FrontGoals(b.ThinkerPtr).First(), new[] { "AIGoal_FreeExplore", "AIGoal_Wander", "AIGoal_MoveToPosition" }));
        Assert.All(bots, b => Assert.True(Flat(b.Location, spawned[bots.IndexOf(b)]) > 0.5f));
        Run("wait 2.7");
        Assert.Contains("BaseDiff = 4", Log);
        Assert.Equal(80f, Singleton<GlobalDifficulty>.Instance.Ratio_AIStrafe);
        foreach (AISoldier bot in bots)
        {
            bot.CurrentMoneys = 1000;
            bot.CurrentSkillPoint = 100f;
        }

        // The player walks at the nearest bot, stopping 4 units short of it.
        bool shot = false, bought = false;
        for (int i = 0; i < 100 && !(shot && bought && 12 < i); i++)
        {
            Vector3 to = bots.Where(b => b.IsAlive).OrderBy(b => Flat(b.Location, Player.Location)).First().Location - Player.Location;
            to = Flat(to, Vector3.zero) > 4.0f ? to.normalized : Vector3.zero;
            Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "stick StickMove {0:0.00} {1:0.00}", to.x, to.z), "wait 0.1");
            foreach (AISoldier bot in bots.Where(b => b.IsAlive))
            {
                shot |= bot.IsFiring && bot.IsTargetPresent && Flat(bot.TargetPosition, Player.Location) < 0.01f;
                bought |= bot.CurrentMoneys < 1000;
            }
            if (12 == i)
            {
                // Charged skills go off at the first skill tick (from level 3 on, every time).
                Assert.All(bots.Where(b => b.IsAlive), b => Assert.True(b.CurrentSkillPoint < 100f));
            }
        }
        Run("stick StickMove release");
        Assert.True(shot, "no bot fired at the player");
        Assert.True(bought, "no bot bought an upgrade");

        for (int i = 0; i < 6 && Mode.KilledAgentCount < 3; i++)
        {
            Hit(Bots.First(b => b.IsAlive), Player, 10000);
            Run("wait 1.1");
        }
        Assert.Contains("AdjustDiff = 5", Log);
        Assert.Equal(100f, Singleton<GlobalDifficulty>.Instance.Ratio_AIStrafe);
    }

    [Theory]
    [InlineData("Analeptic")]
    [InlineData("FlashBack")]
    [InlineData("LightOfMusic")]
    [InlineData("Sheild")]
    [InlineData("SummonDog")]
    [InlineData("SummonTower")]
    public void J10_Skills_CastWithTheSkillButton_OncePointsAreFull(string skill)
    {
        PlayPawn(skill);
        AIPlayer player = Player;
        ACharacter pawn = player.ControllPawn;
        AISoldier enemy = Bots[0];
        Run("key F2");
        Assert.True(player.CanCastSkill);
        switch (skill)
        {
            case "Analeptic":
                {
                float speed = player.MovementComponent.SpeedModifier;
                Run("click BtnSkill");
                Assert.Equal(speed + 0.5f, player.MovementComponent.SpeedModifier, 3);
                Assert.Equal(1.5f, pawn.DamageMultiply);
                Hit(player, enemy, 20);
                Assert.Equal(pawn.MaxHealth - 10, pawn.Health);
                Run("wait 8.1");
                Assert.Equal(speed, player.MovementComponent.SpeedModifier, 3);
                Assert.Equal(1.0f, pawn.DamageMultiply);
                Assert.Equal(1.0f, pawn.BeDamageMultiply);
                break;
                }
            case "FlashBack":
                {
                    Hit(player, enemy, 30);
                    Vector3 at = player.Location;
                    int health = pawn.Health;
                    int ammo = pawn.CurrWeapon.AmmunitionComponent.TotalRemainingAmmoForHUD;
                    Run("click BtnSkill", "stick StickMove 1 0", "stick StickAim 0 1", "wait 1.5", "stick StickAim release", "stick StickMove release");
                    Hit(player, enemy, 30);
                    Assert.True(Flat(at, player.Location) > 3.0f);
                    Assert.True(pawn.CurrWeapon.AmmunitionComponent.TotalRemainingAmmoForHUD < ammo);
                    Run("wait 1.6");
                    Assert.True(Flat(at, player.Location) < 0.01f);
                    Assert.Equal(health, pawn.Health);
                    Assert.Equal(ammo, pawn.CurrWeapon.AmmunitionComponent.TotalRemainingAmmoForHUD);
                    break;
                }
            case "LightOfMusic":
                {
                    Hit(player, enemy, 60);
                    int health = pawn.Health;
                    Run("click BtnSkill", "wait 2");
                    Assert.InRange(pawn.Health, health + 18, health + 20);
                    Assert.True(pawn.transform.Find("LightOfMusic(Clone)").gameObject.activeSelf);
                    Run("wait 4.1");
                    Assert.False(pawn.transform.Find("LightOfMusic(Clone)").gameObject.activeSelf);
                    health = pawn.Health;
                    Run("wait 1");
                    Assert.Equal(health, pawn.Health);
                    break;
                }
            case "Sheild":
                {
                    GameObject shield = pawn.transform.Find("PlasmaShield").gameObject;
                    Assert.False(shield.activeSelf);
                    Run("click BtnSkill");
                    Assert.True(shield.activeSelf);
                    Hit(player, enemy, 150);
                    Assert.Equal(pawn.MaxHealth, pawn.Health);
                    Hit(player, enemy, 70);
                    Assert.Equal(pawn.MaxHealth - 20, pawn.Health);
                    Assert.False(shield.activeSelf);
                    break;
                }
            case "SummonDog":
                {
                    enemy.Location = player.Location + new Vector3(4.0f, 0.0f, 2.0f);
                    int health = enemy.ControllPawn.Health;
                    Run("click BtnSkill");
                    AIMonster_Dog dog = Mode.AllControllers.OfType<AIMonster_Dog>().Single();
                    Assert.Equal(player.AiTeam, dog.AiTeam);
                    Assert.Contains("character Dog(Clone), team 0", Show());
                    Run("wait 3");
                    Assert.False(dog.IsAlive);
                    Assert.True(enemy.ControllPawn.Health < health, "the dog did not blow up at the enemy");
                    Assert.Equal(pawn.MaxHealth, pawn.Health);
                    break;
                }
            case "SummonTower":
                {
                    Run("click BtnSkill");
                    AITower tower = Mode.AllControllers.OfType<AITower>().Single();
                    Assert.Equal(player.AiTeam, tower.AiTeam);
                    Assert.InRange(Flat(tower.Location, player.Location), 0.5f, 2.0f);
                    enemy.Location = tower.Location + new Vector3(3.0f, 0.0f, 1.0f);
                    int health = enemy.ControllPawn.Health;
                    Run("wait 3");
                    Assert.True(enemy.ControllPawn.Health < health, "the tower did not shoot the enemy");
                    break;
                }
        }
        Assert.False(player.CanCastSkill);
    }
    #endregion

    #region Rules
    #endregion
}
