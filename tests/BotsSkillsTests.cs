/*
 * Plays the game through the test host. Each job test starts a map with StartMap (mode button,
 * character, seed) and then drives time and input through Run's typed commands ("wait", "stick",
 * "click", "key"). It checks the controllers, pawns, HUD objects and the Log and Show text that
 * result. The rule tests either build AI pieces on their own (a thinker with fixed evaluators, a
 * steering object, a GlobalDifficulty) or call them on a started map. Several private fields are
 * read or set by reflection to look at goal stacks and perception. PlayerPrefs counts written
 * before StartMap stand in for saved history between plays.
 */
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
    /// <summary>A hit of that much damage on the pawn, dealt by the other controller's pawn.</summary>
    private static void Hit(AController victim, AController by, int damage)
    {
        // The attacker is passed as its pawn's game object, and both vector arguments are zero.
        victim.ControllTarget.TakeDamage(damage, by.ControllTarget.gameObject, Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// A free-for-all game from the third play on, begun with the character card that shows that
    /// skill (the first seed from 1 whose cards show it), with every bot held still.
    /// </summary>
    private void PlayPawn(string skill)
    {
        // Written once, before the first StartMap. The loop then tries seeds 1, 2, 3 and so on,
        // with no limit, and ends only when some card's text equals the skill.
        PlayerPrefs.SetInt("TotalBegunPlayCount", 3);
        for (int seed = 1; ; seed++)
        {
            StartMap("BtnModeFree", "Ann", seed);
            // A card is a Text whose object name ends in "Pawn"; the first match is taken.
            Text card = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name.EndsWith("Pawn") && t.text == skill);
            if (null != card)
            {
                // The button clicked is named by the card's first five characters. The 3.2 s wait
                // is the same one the other tests use after StartMap before play.
                Run("click " + card.name.Substring(0, 5), "wait 3.2");
                break;
            }
        }
        // For example, choosing SummonDog must give a pawn whose name begins "Pawn_SummonDog".
        Assert.StartsWith("Pawn_" + skill, Player.ControllPawn.name);
        foreach (AISoldier bot in Bots)
        {
            // Each bot is both paused and stopped, so the skill checks run against enemies that
            // stay where the test puts them.
            bot.IsPauseAI = true;
            bot.StopMovement();
        }
    }

    /// <summary>The goals at the front of a composite goal, outermost first.</summary>
    private static List<AIGoalBase> FrontGoalChain(AIGoalComposite goal)
    {
        // The first sub-goal is taken at each level, and the walk stops at a goal that is not
        // composite or at an empty list. A thinker holding FollowPath, which holds TraverseEdge,
        // gives [FollowPath, TraverseEdge], and the goal passed in is not included. A goal with no
        // sub-goals gives an empty chain.
        List<AIGoalBase> chain = new List<AIGoalBase>();
        // The private field is looked up once on AIGoalComposite and read from every nested
        // composite, whatever its subclass.
        FieldInfo field = typeof(AIGoalComposite).GetField("subGoals", BindingFlags.Instance | BindingFlags.NonPublic);
        for (List<AIGoalBase> subs = (List<AIGoalBase>)field.GetValue(goal); subs.Count > 0; )
        {
            chain.Add(subs[0]);
            AIGoalComposite inner = subs[0] as AIGoalComposite;
            if (null == inner)
            {
                break;
            }
            subs = (List<AIGoalBase>)field.GetValue(inner);
        }
        return chain;
    }

    private static List<string> FrontGoals(AIGoalComposite goal)
    {
        // Callers take First(), which throws when the chain is empty, so a goal with no sub-goals
        // fails the test there.
        return FrontGoalChain(goal).Select(g => g.GetType().Name).ToList();
    }

    private static AIAgent.NoticedTarget Noticed(AIAgent bot, AController other)
    {
        // NoticedList is read through the non-generic IDictionary and indexed by the other
        // controller.
        IDictionary list = (IDictionary)typeof(AIAgent).GetField("NoticedList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bot);
        return (AIAgent.NoticedTarget)list[other];
    }

    private static float Flat(Vector3 a, Vector3 b)
    {
        // Every distance check in these tests goes through the Size2D extension of the difference.
        return (a - b).Size2D();
    }
    #endregion

    #region Jobs
    [Fact]
    public void J7_Bots_Roam_SpotAndShootThePlayer_SwitchGuns_BuyUpgrades_CastSkills_AndGetHarderPerThreeKills()
    {
        // Saved history: one play and five kills give the base level 4 (Insane) on this second play.
        PlayerPrefs.SetInt("TotalBegunPlayCount", 1);
        PlayerPrefs.SetInt("TotalKilledAgentCount", 5);
        StartMap("BtnModeFree", "Ann", 1);
        List<AISoldier> bots = Bots;
        // With nothing in sight the bots roam (explore to a waypoint or wander) or go for a pickup.
        List<Vector3> spawned = bots.Select(b => b.Location).ToList();
        // By 0.5 s each bot must both run a roaming or pickup goal and have left its spawn point
        // by more than 0.5. The spawned list pairs with the bots by IndexOf, since both come in
        // the same order.
        Run("wait 0.5");
        Assert.All(bots, b => Assert.Contains(FrontGoals(b.ThinkerPtr).First(), new[] { "AIGoal_FreeExplore", "AIGoal_Wander", "AIGoal_MoveToPosition" }));
        Assert.All(bots, b => Assert.True(Flat(b.Location, spawned[bots.IndexOf(b)]) > 0.5f));
        // Together with the earlier wait, this is 3.2 s into the game. Level 4 gives strafe ratio
        // 80, between the 60 of level 3 and the 100 of level 5 seen in the rule tests.
        Run("wait 2.7");
        Assert.Contains("BaseDiff = 4", Log);
        Assert.Equal(80f, Singleton<GlobalDifficulty>.Instance.Ratio_AIStrafe);
        foreach (AISoldier bot in bots)
        {
            // Enough money to buy and full skill points. The check at the thirteenth step expects
            // every living bot to have spent some points.
            bot.CurrentMoneys = 1000;
            bot.CurrentSkillPoint = 100f;
        }

        // The player walks at the nearest bot, stopping 4 units short of it.
        bool shot = false, bought = false, switched = false;
        // Holds each bot's weapon from the previous sample, so a switch is seen only between two
        // samples 0.1 s apart.
        Dictionary<AISoldier, Weapon> held = bots.ToDictionary(b => b, b => b.ControllPawn.CurrWeapon);
        // Up to 100 steps of 0.1 s. The loop can only end early after step 12, so the skill-point
        // check there always runs.
        for (int i = 0; i < 100 && !(shot && bought && switched && 12 < i); i++)
        {
            Vector3 to = bots.Where(b => b.IsAlive).OrderBy(b => Flat(b.Location, Player.Location)).First().Location - Player.Location;
            // Full stick toward the nearest living bot, or no stick within 4 units. The invariant
            // culture keeps the decimal point a '.' in the command text.
            to = Flat(to, Vector3.zero) > 4.0f ? to.normalized : Vector3.zero;
            Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "stick StickMove {0:0.00} {1:0.00}", to.x, to.z), "wait 0.1");
            foreach (AISoldier bot in bots.Where(b => b.IsAlive))
            {
                // Counts only when the bot's target position lies within 0.01 of the player, which
                // makes the player the one being fired at.
                shot |= bot.IsFiring && bot.IsTargetPresent && Flat(bot.TargetPosition, Player.Location) < 0.01f;
                // Any money below the 1000 given is taken as an upgrade bought.
                bought |= bot.CurrentMoneys < 1000;
                // From the pistol to a gun with limited ammo that reaches the enemy.
                Weapon gun = bot.ControllPawn.CurrWeapon;
                // Needs the previous weapon to have endless spare ammo and the new one not. The
                // bot must also have a target within the new gun's FireRange, measured from the
                // bot.
                switched |= null != held[bot] && held[bot].HasInfiniteSpareAmmo() && null != gun && !gun.HasInfiniteSpareAmmo()
                    && bot.IsTargetPresent && gun.FireRange >= Flat(bot.TargetPosition, bot.Location);
                held[bot] = gun;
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
        Assert.True(switched, "no bot took out a gun that reaches its enemy");

        // Each pass kills the first living bot with a 10000 hit from the player and waits 1.1 s,
        // with at most six tries. Three session kills raise level 4 to 5, and the strafe ratio
        // goes from 80 to 100.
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
        // F2 fills the skill points, as J14 checks, so the button casts at once. After the cast,
        // CanCastSkill must be false again for every skill.
        Run("key F2");
        Assert.True(player.CanCastSkill);
        switch (skill)
        {
            case "Analeptic":
                {
                    // Faster, harder hitting and taking half the damage for eight seconds.
                    float speed = player.MovementComponent.SpeedModifier;
                    Run("click BtnSkill");
                    // The speed modifier rises by exactly 0.5 over what it was before the cast.
                    Assert.Equal(speed + 0.5f, player.MovementComponent.SpeedModifier, 3);
                    Assert.Equal(1.5f, pawn.DamageMultiply);
                    Hit(player, enemy, 20);
                    // The pawn is at full health here. The 20 damage taken at half rate removes
                    // 10.
                    Assert.Equal(pawn.MaxHealth - 10, pawn.Health);
                    Run("wait 8.1");
                    Assert.Equal(speed, player.MovementComponent.SpeedModifier, 3);
                    Assert.Equal(1.0f, pawn.DamageMultiply);
                    // BeDamageMultiply is checked only after the effect ends, back at 1.0; while
                    // the effect lasts it is seen only through the 10 lost from 20.
                    Assert.Equal(1.0f, pawn.BeDamageMultiply);
                    break;
                }
            case "FlashBack":
                {
                    // Health, place and ammo as they were at the cast, three seconds later.
                    Hit(player, enemy, 30);
                    Vector3 at = player.Location;
                    int health = pawn.Health;
                    int ammo = pawn.CurrWeapon.AmmunitionComponent.TotalRemainingAmmoForHUD;
                    // Moving right while the aim stick is held for 1.5 s both carries the player
                    // away and spends ammo. The second hit then changes health, so all three
                    // values have moved before the restore.
                    Run("click BtnSkill", "stick StickMove 1 0", "stick StickAim 0 1", "wait 1.5", "stick StickAim release", "stick StickMove release");
                    Hit(player, enemy, 30);
                    Assert.True(Flat(at, player.Location) > 3.0f);
                    Assert.True(pawn.CurrWeapon.AmmunitionComponent.TotalRemainingAmmoForHUD < ammo);
                    // The restore is checked 3.1 s after the cast: 1.5 s plus 1.6 s.
                    Run("wait 1.6");
                    Assert.True(Flat(at, player.Location) < 0.01f);
                    Assert.Equal(health, pawn.Health);
                    Assert.Equal(ammo, pawn.CurrWeapon.AmmunitionComponent.TotalRemainingAmmoForHUD);
                    break;
                }
            case "LightOfMusic":
                {
                    // Ten health a second for six seconds, the light shown meanwhile.
                    Hit(player, enemy, 60);
                    int health = pawn.Health;
                    Run("click BtnSkill", "wait 2");
                    // At 10 a second, 2 s gives 20. The range down to 18 allows for a tick not yet
                    // counted.
                    Assert.InRange(pawn.Health, health + 18, health + 20);
                    Assert.True(pawn.transform.Find("LightOfMusic(Clone)").gameObject.activeSelf);
                    Run("wait 4.1");
                    // 6.1 s after the cast the light object is inactive. The further second with
                    // no change shows that the healing stopped with it.
                    Assert.False(pawn.transform.Find("LightOfMusic(Clone)").gameObject.activeSelf);
                    health = pawn.Health;
                    Run("wait 1");
                    Assert.Equal(health, pawn.Health);
                    break;
                }
            case "Sheild":
                {
                    // 200 armour takes the damage first; the shield hides when it breaks.
                    GameObject shield = pawn.transform.Find("PlasmaShield").gameObject;
                    Assert.False(shield.activeSelf);
                    Run("click BtnSkill");
                    Assert.True(shield.activeSelf);
                    // 150 is absorbed in full and leaves 50 armour. The next 70 uses up those 50,
                    // the remaining 20 reach health, and the shield hides when the armour runs
                    // out.
                    Hit(player, enemy, 150);
                    Assert.Equal(pawn.MaxHealth, pawn.Health);
                    Hit(player, enemy, 70);
                    Assert.Equal(pawn.MaxHealth - 20, pawn.Health);
                    Assert.False(shield.activeSelf);
                    break;
                }
            case "SummonDog":
                {
                    // The dog runs to the nearest enemy and blows up; its owner takes nothing.
                    enemy.Location = player.Location + new Vector3(4.0f, 0.0f, 2.0f);
                    int health = enemy.ControllPawn.Health;
                    Run("click BtnSkill");
                    AIMonster_Dog dog = Mode.AllControllers.OfType<AIMonster_Dog>().Single();
                    Assert.Equal(player.AiTeam, dog.AiTeam);
                    // Show lists the dog as team 0, the player's team, as J14's Show line for Ann
                    // also reads team 0.
                    Assert.Contains("character Dog(Clone), team 0", Show());
                    Run("wait 3");
                    // Within 3 s the dog must be gone and the enemy hurt, while the caster stays
                    // at full health.
                    Assert.False(dog.IsAlive);
                    Assert.True(enemy.ControllPawn.Health < health, "the dog did not blow up at the enemy");
                    Assert.Equal(pawn.MaxHealth, pawn.Health);
                    break;
                }
            case "SummonTower":
                {
                    // A turret of the caster's team beside it shoots an enemy that comes near.
                    Run("click BtnSkill");
                    AITower tower = Mode.AllControllers.OfType<AITower>().Single();
                    Assert.Equal(player.AiTeam, tower.AiTeam);
                    // The turret must appear between 0.5 and 2 units from the caster.
                    Assert.InRange(Flat(tower.Location, player.Location), 0.5f, 2.0f);
                    // The enemy is moved about 3.2 units from the turret, which is (3, 1) on the
                    // ground.
                    enemy.Location = tower.Location + new Vector3(3.0f, 0.0f, 1.0f);
                    int health = enemy.ControllPawn.Health;
                    Run("wait 3");
                    Assert.True(enemy.ControllPawn.Health < health, "the tower did not shoot the enemy");
                    break;
                }
        }
        Assert.False(player.CanCastSkill);
    }

    [Fact]
    public void J13_Navigation_BotPathsFromTheNavmesh_GridAndAStarPathsGoRoundTheWalls_WaypointAndSpawnLookups()
    {
        StartMap("BtnModeFree", "Ann", 1);
        Assert.Equal("Map_FreeAll_Desert", SceneName);
        NavigationManager nav = NavigationManager.Instance;
        Run("wait 0.3");
        // Each roaming bot follows its navmesh path, steering at the end of its current edge.
        FieldInfo edgeField = typeof(AIGoal_TraverseEdge).GetField("destPos", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (AISoldier bot in Bots)
        {
            List<AIGoalBase> chain = FrontGoalChain(bot.ThinkerPtr);
            // Exactly one FollowPath and one TraverseEdge must be somewhere in each bot's front
            // chain.
            Assert.Single(chain.OfType<AIGoal_FollowPath>());
            Vector3 end = (Vector3)edgeField.GetValue(chain.OfType<AIGoal_TraverseEdge>().Single());
            Assert.Equal(end, bot.BehaviorPtr.TargetPos);
        }

        // The dune Dune_N (x -3 to 3, z 9.5 to 10.5) stands between (0, 7) and (0, 13).
        Vector3 from = new Vector3(0.0f, 0.0f, 7.0f), to = new Vector3(0.0f, 0.0f, 13.0f);
        // isPassable takes whole cells. Cell (0, 10), covering z 10 to 11, overlaps the dune and
        // is walled. Cell (3, 10), covering x 3 to 4, lies past the dune's edge at x 3 and is
        // free.
        Assert.False(nav.isPassable(0, 10));
        Assert.True(nav.isPassable(3, 10));
        List<Vector3> wave = nav.FindBestPathOnFloor(from, to);
        List<Vector3> astar = nav.FindBestPathAStar(from, to);
        foreach (List<Vector3> path in new[] { wave, astar })
        {
            // Both grid paths end within 0.8 of the target, start within 1.5 of the start and keep
            // every point on a free cell. At least one point is at |x| ≥ 3, beside the dune.
            Assert.True(Flat(path.Last(), to) < 0.8f);
            Assert.True(Flat(path.First(), from) < 1.5f);
            Assert.All(path, p => Assert.True(nav.isPassable(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.z)), "a path point in a wall: " + p));
            Assert.Contains(path, p => Mathf.Abs(p.x) >= 3.0f);
        }
        // The wave path lists every cell; the A* one its corners, cell by cell straight or
        // diagonal between them, on free cells.
        Assert.All(wave.Skip(1), p => Assert.True(Flat(p, wave[wave.IndexOf(p) - 1]) < 1.5f));
        // Walks from each corner to the next by one sign step on each axis. Only a straight or
        // 45-degree leg lands exactly on the next corner. Any other leg overshoots one axis, runs
        // to the 60-step cap and fails the equality that follows.
        for (int i = 1; i < astar.Count; i++)
        {
            int x = (int)astar[i - 1].x, z = (int)astar[i - 1].z;
            int sx = Math.Sign((int)astar[i].x - x), sz = Math.Sign((int)astar[i].z - z);
            for (int n = 0; n < 60 && (x != (int)astar[i].x || z != (int)astar[i].z); n++, x += sx, z += sz)
            {
                Assert.True(nav.isPassable(x, z), "the path crosses a wall at " + x + ", " + z);
            }
            Assert.Equal(((int)astar[i].x, (int)astar[i].z), (x, z));
        }
        // The navmesh path goes round the dune with room for a character, and is the straight
        // line where nothing is in the way; a point inside the dune cannot be reached.
        List<Vector3> navmesh = nav.FindBestPath(from, to);
        // Unlike the grid paths, the navmesh path begins and ends exactly at the two given points.
        Assert.Equal(from, navmesh.First());
        Assert.Equal(to, navmesh.Last());
        for (int i = 1; i < navmesh.Count; i++)
        {
            Vector3 leg = navmesh[i] - navmesh[i - 1];
            // A sphere of radius 0.45 swept along each leg must hit no wall.
            Assert.Empty(Physics.SphereCastAll(navmesh[i - 1], 0.45f, leg, leg.magnitude, Host.MapLayers.WallMask));
        }
        // Nothing lies between (0, 7) and (2, 7), so the path is just the two end points.
        Assert.Equal(new List<Vector3> { from, new Vector3(2.0f, 0.0f, 7.0f) }, nav.FindBestPath(from, new Vector3(2.0f, 0.0f, 7.0f)));
        Assert.Null(nav.FindBestPath(from, new Vector3(0.0f, 0.0f, 10.0f)));

        // The straight-line walk stops at the dune.
        List<Vector3> line = new PathFinder().FindAStraightLine(from, to, 10);
        Assert.Equal(new Vector3(0.0f, 0.0f, 8.0f), line.First());
        Assert.Equal(from, line.Last());

        // Among the waypoints, (12, -12) is the closest to (11, -11).
        Assert.Equal(new Vector3(12.0f, 0.0f, -12.0f), Waypos.FindClosestWaypos(new Vector3(11.0f, 0.0f, -11.0f)).transform.position);
        Assert.Equal(10, Waypos.AllWaypos.Count);
        Waypos some = Waypos.AllWaypos[3];
        // A single call, so this shows only that this draw avoided the waypoint it was given.
        Assert.NotSame(some, Waypos.FindRandomWaypos(some));
        SpawnPoint spawn = SpawnPoint.FindClosestSpawnPoint(new Vector3(14.0f, 0.0f, 14.0f));
        Assert.Equal(new Vector3(15.0f, 0.0f, 15.0f), spawn.transform.position);
        // The spawn position falls within the point's Radius of its centre.
        Assert.True(Flat(spawn.GetSpawnPos(), spawn.transform.position) <= spawn.Radius);
    }

    [Fact]
    public void J14_CheatKeys_GiveWeapons15To22_Money_Invincibility_AndSkillPoints()
    {
        StartMap("BtnModeFree", "Ann", 2);
        Run("wait 3.2");
        ACharacter pawn = Player.ControllPawn;
        AISoldier bot = Bots[0];
        // Keys Alpha1 to Alpha8 give weapon IDs 15 to 22, that is 14 + k. Show names each one on
        // the character's line.
        for (int k = 1; k <= 8; k++)
        {
            Run("key Alpha" + k);
            Assert.Equal(14 + k, pawn.CurrWeapon.WeaponID);
            Assert.Matches(@"character Ann, team 0, at \([^)]*\), health \d+/\d+, weapon " + pawn.CurrWeapon.WeaponClass + ", ", Show());
        }
        // The Minigun is in hand before the next command, so the aim stick fires it.
        Run("key Alpha4", "stick StickAim 0 -1", "wait 1", "stick StickAim release");
        // The magazine count must have dropped below 100 after one second of holding the aim
        // stick.
        Assert.True(pawn.CurrWeapon.AmmunitionComponent.TotalMagRemainingAmmoForHUD < 100);

        Run("key Alpha9");
        Assert.Equal(1000, Player.CurrentMoneys);
        Assert.Contains("text Money: 1000 $", Show());

        int health = pawn.Health;
        // Alpha0 toggles. After the first press a 30 hit changes nothing, and after the second
        // press the same hit removes 30.
        Run("key Alpha0");
        Hit(Player, bot, 30);
        Assert.Equal(health, pawn.Health);
        Run("key Alpha0");
        Hit(Player, bot, 30);
        Assert.Equal(health - 30, pawn.Health);

        Assert.False(Player.CanCastSkill);
        Run("key F2");
        Assert.True(Player.CanCastSkill);
        // No error may have been logged by the engine at any point in this run.
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void J16_Animators_ParabolaDrop_HeightScaling_SoundCopies_AndTheBulletBag()
    {
        StartMap("BtnModeFree", "Ann", 1);
        // The supply drop glides from (-14, 3, 14) onto its target at (-10, 0, 10), shrinking as it
        // comes down.
        Transform drop = GameObject.Find("SupplyDrop").transform;
        Vector3 target = GameObject.Find("SupplyDropTarget").transform.position;
        Run("wait 0.1");
        Assert.Equal(1.75f, drop.localScale.x, 2);
        Run("wait 1.5");
        Assert.InRange(drop.position.y, 1.0f, 3.0f);
        Assert.InRange(drop.localScale.x, 1.2f, 1.75f);
        Run("wait 1.6");
        Assert.True(Vector3.Distance(drop.position, target) < 0.2f, "the drop did not land on its target");
        Assert.Equal(1.0f, drop.localScale.x, 3);

        // The rest in a game with the SummonDog pawn, the bots held still.
        PlayPawn("SummonDog");
        Animator body = Player.ControllPawn.GetComponentInChildren<Animator>();
        // Action 0 at rest and 1 while the move stick is held. After the fatal hit at the end, the
        // player's animator shows 2.
        Assert.Equal(0, body.GetInteger("action"));
        Run("stick StickMove 1 0", "wait 0.2");
        Assert.Equal(1, body.GetInteger("action"));
        Run("stick StickMove release", "wait 0.1");
        Assert.Equal(0, body.GetInteger("action"));

        // The sound manager plays each sound on a short-lived copy of its source, under the object.
        Transform at = Player.transform;
        SoundManager.Instance.playShootAudio(1, at);
        SoundManager.Instance.playHitSound(1, at);
        // The copies are AudioSources on child objects, not on the player's own transform. Shoot
        // sound 1 comes out as clip Shoot_Rifle and hit sound 1 as Hit_Wall, in call order.
        List<AudioSource> copies = at.GetComponentsInChildren<AudioSource>().Where(a => a.transform != at).ToList();
        Assert.Equal(new[] { "Shoot_Rifle", "Hit_Wall" }, copies.Select(a => a.clip.name));
        Assert.All(copies, a => Assert.True(a.isPlaying));
        Run("wait 0.6");
        // After 0.6 s no copy is left under the player.
        Assert.Empty(at.GetComponentsInChildren<AudioSource>().Where(a => a.transform != at));

        // The bullet bag in the HUD: one icon per round, used ones grey, 30 icons at most.
        UIBulletBag bag = UnityEngine.Object.FindObjectOfType<UIBulletBag>();
        // One character per icon other than bag.top: 'x' for grey, 'o' for any other colour.
        Func<string> icons = () => string.Concat(bag.GetComponentsInChildren<Image>().Where(i => i.gameObject != bag.top).Select(i => i.color == Color.gray ? 'x' : 'o'));
        // Twelve rounds with four used gives 8 lit and 4 grey. The 0.1 s wait lets the icons be
        // built. The useBullets calls below are checked with no wait.
        bag.initByNum(12, 4);
        Run("wait 0.1");
        Assert.Equal("ooooooooxxxx", icons());
        // A negative count uses rounds: -2 takes 8 down to 6. A positive 12 then lights all twelve
        // again.
        bag.useBullets(-2);
        Assert.Equal("ooooooxxxxxx", icons());
        bag.useBullets(12);
        Assert.Equal("oooooooooooo", icons());
        // 60 rounds are shown on 30 icons. 45 left gives 22.5, shown as 22 lit. After three more
        // are used, 42 left gives 21.
        bag.initByNum(60, 15);
        Run("wait 0.1");
        Assert.Equal(new string('o', 22) + new string('x', 8), icons());
        bag.useBullets(-3);
        Assert.Equal(new string('o', 21) + new string('x', 9), icons());

        // The dog's animator: it runs at an enemy (firing while a gun given to it fires), then
        // blows up.
        AISoldier enemy = Bots[0];
        // The enemy is placed 7 units east for the dog to run at.
        enemy.Location = Player.Location + new Vector3(7.0f, 0.0f, 0.0f);
        Run("key F2", "click BtnSkill");
        AIMonster_Dog dog = Mode.AllControllers.OfType<AIMonster_Dog>().Single();
        // Weapon 0 is given to the dog, and StartFire keeps it firing during the run.
        MonoSingleton<FactoryWeapons>.Instance.GiveOrSpawnWeapon(dog.ControllPawn, 0);
        dog.StartFire();
        Animator dogBody = dog.ControllPawn.GetComponentInChildren<Animator>();
        HashSet<int> actions = new HashSet<int>();
        // Samples the dog's action every 0.02 s for up to 4 s while it lives. One more tick after
        // the loop gives the 2 shown once it is dead.
        for (int i = 0; i < 200 && dog.IsAlive; i++)
        {
            Run("wait 0.02");
            actions.Add(dogBody.GetInteger("action"));
        }
        Run("wait 0.02");
        Assert.Equal(2, dogBody.GetInteger("action"));
        Assert.Contains(1, actions);
        Assert.Contains(3, actions);

        Hit(Player, enemy, 10000);
        Run("wait 0.1");
        Assert.Equal(2, body.GetInteger("action"));
    }
    #endregion

    #region Rules
    /// <summary>An evaluator with a fixed rating that records when its goal is given.</summary>
    private class FixedEval : AIEvaluator
    {
        public readonly List<int> Given;
        private readonly int id;

        public FixedEval(float rating, int id, List<int> given) : base(rating)
        {
            this.id = id;
            Given = given;
        }

        public override float CalculateRating(AController aCtl)
        {
            // Ignores the controller and returns desiredBias as it stands.
            return desiredBias;
        }

        public override void GiveGoal(AController aCtl)
        {
            // Records the evaluator's index in the shared list, so the list shows which goals were
            // given and in what order.
            Given.Add(id);
        }
    }

    [Theory]
    [InlineData(new[] { 0.2f, 0.7f, 0.3f }, 1)]
    [InlineData(new[] { 0.5f, 0.5f, 0.1f }, 1)]
    [InlineData(new[] { 0.0f, 0.0f }, 1)]
    [InlineData(new[] { -0.5f, -0.1f }, -1)]
    public void GoalArbitration_TheHighestRatingGivesItsGoal_TiesGoToTheLater_NegativesNever(float[] ratings, int chosen)
    {
        // Cases: 0.7 beats 0.2 and 0.3. In the 0.5 tie the later one, index 1, wins. Two zeros
        // still give a goal, to the later one. All negatives give no goal at all.
        List<int> given = new List<int>();
        // No controller is given. The fixed evaluators never look at it.
        AIGoal_Thinker thinker = new AIGoal_Thinker(null);
        for (int i = 0; i < ratings.Length; i++)
        {
            thinker.EvalList.Add(new FixedEval(ratings[i], i, given));
        }
        thinker.Evaluator();
        Assert.Equal(chosen < 0 ? new int[0] : new[] { chosen }, given);
    }

    [Theory]
    [InlineData(10, 2, 5, "AIGoal_DodgeSideToSide")]
    [InlineData(0, 4, 0, "AIGoal_HuntTarget")]
    public void AttackGoal_StrafesOrHuntsByTheDifficultyRoll(int kills, int plays, int level, string move)
    {
        StartMap("BtnModeFree", "Ann", 3);
        // The whole setup runs with the player in god mode, and the bots start at level 5 from 10
        // kills and 2 plays.
        Run("wait 3.2", "key Alpha0");
        // God mode first, so that the bot sees and picks the player at once.
        Singleton<GlobalDifficulty>.Instance.AdjustBaseDifficulty(10, 2);
        AISoldier bot = Bots[0];
        foreach (AISoldier other in Bots.Skip(1))
        {
            other.IsPauseAI = true;
        }
        // The bot stands 4 units west of the player. It gets up to 3 s to pick the player and must
        // also be able to shoot it.
        bot.Location = new Vector3(-5.0f, 0.0f, -15.0f);
        Player.Location = new Vector3(-1.0f, 0.0f, -15.0f);
        Player.StopMovement();
        for (int i = 0; i < 30 && !bot.IsTargetPresent; i++)
        {
            Run("wait 0.1");
        }
        Assert.True(bot.IsTargetPresent && bot.IsTargetShootable);
        // The bot's own thinker is paused, so only the attack goals built below decide its move.
        bot.IsPauseAI = true;

        Singleton<GlobalDifficulty>.Instance.AdjustBaseDifficulty(kills, plays);
        Assert.Equal(level, Singleton<GlobalDifficulty>.Instance.BaseDiff);
        // Ten fresh attack goals. At level 5 (strafe ratio 100) every one dodges, and at level 0
        // (ratio 0) every one hunts.
        for (int i = 0; i < 10; i++)
        {
            AIGoal_AttackTarget attack = new AIGoal_AttackTarget(bot);
            attack.Activate();
            Assert.Equal(move, FrontGoals(attack).First());
        }
    }

    [Theory]
    [InlineData(0.0f, 0.0f, 0.5f, 0.0f, 0.5f, 0.0f, true)]
    [InlineData(0.7f, 0.0f, 0.5f, 0.0f, 1.0f, 0.0f, true)]
    [InlineData(0.6f, 0.0f, 0.0f, 2.0f, 0.6f, 0.4f, true)]
    [InlineData(1.0f, 0.0f, 0.0f, 5.0f, 1.0f, 0.0f, false)]
    public void SteeringBudget_EachForceTakesAtMostWhatIsLeftOfALengthOfOne_ThenNothingIsTaken(float runX, float runZ, float addX, float addZ, float totX, float totZ, bool taken)
    {
        // The budget is a length of 1. A total of 0.7 plus 0.5 is cut to 1.0. A total of (0.6, 0)
        // has 0.4 left, so the force (0, 2) adds (0, 0.4), giving a total of length about 0.72. A
        // total already at length 1 takes nothing and returns false.
        AIBehavior steering = new AIBehavior(null);
        Vector3 total = new Vector3(runX, 0.0f, runZ);
        Assert.Equal(taken, steering.AccumulateForce(ref total, new Vector3(addX, 0.0f, addZ)));
        Assert.Equal(totX, total.x, 4);
        Assert.Equal(totZ, total.z, 4);
    }

    [Theory]
    [InlineData(0, 1, 3, 60f)]
    [InlineData(4, 2, 3, 60f)]
    [InlineData(99, 2, 5, 100f)]
    [InlineData(1, 3, 1, 0f)]
    [InlineData(0, 5, 0, 0f)]
    public void Difficulty_BaseLevelFromSavedKillsAndPlays(int totalKilled, int totalPlay, int level, float strafe)
    {
        // Saved kills and plays to level and strafe ratio: (0, 1) gives 3 and 60, (4, 2) gives 3
        // and 60, (99, 2) gives 5 and 100, (1, 3) gives 1 and 0, (0, 5) gives 0 and 0.
        GlobalDifficulty difficulty = new GlobalDifficulty();
        difficulty.AdjustBaseDifficulty(totalKilled, totalPlay);
        Assert.Equal(level, difficulty.BaseDiff);
        Assert.Equal(strafe, difficulty.Ratio_AIStrafe);
    }

    [Theory]
    [InlineData(2, 30f)]
    [InlineData(3, 60f)]
    [InlineData(30, 100f)]
    public void Difficulty_RisesOneLevelPerThreeKillsOfTheSession_UpToFive(int sessionKills, float strafe)
    {
        GlobalDifficulty difficulty = new GlobalDifficulty();
        // Second play, no kills saved: base level 2 (Medium).
        difficulty.AdjustBaseDifficulty(0, 2);
        Assert.Equal(2, difficulty.BaseDiff);
        // From base 2: two session kills leave level 2 (ratio 30), three reach level 3 (60), and
        // thirty stop at level 5 (100). BaseDiff itself stays 2.
        difficulty.AdjustDifficulty(sessionKills);
        Assert.Equal(strafe, difficulty.Ratio_AIStrafe);
        Assert.Equal(2, difficulty.BaseDiff);
    }

    [Theory]
    [InlineData(false, false, true)]
    [InlineData(false, true, false)]
    [InlineData(true, true, true)]
    [InlineData(true, false, false)]
    public void Vision_ABotSeesThePlayerAlongItsFacing_NotBehindIt(bool faceRight, bool playerEast, bool seen)
    {
        StartMap("BtnModeFree", "Ann", 1);
        Run("wait 3.2");
        AISoldier bot = Bots[0];
        // The bot stands 5 units west of the player when playerEast is set, otherwise 5 units
        // east. It is seen only when it faces toward the player, but it is in shooting reach
        // either way.
        Player.Location = new Vector3(-2.0f, 0.0f, -3.0f);
        bot.Location = Player.Location + new Vector3(playerEast ? -5.0f : 5.0f, 0.0f, 0.0f);
        bot.ControllPawn.RotateTowards(faceRight ? Vector3.right : Vector3.left);
        bot.UpdateWithVision(Mode.AllControllers);
        Assert.True(Noticed(bot, Player).WithinShootable);
        Assert.Equal(seen, Noticed(bot, Player).WithinFOV);
    }

    [Fact]
    public void Sensing_ABotSeesAnotherBotWithinItsFieldOfViewInDegrees_AndDropsARemovedEnemy()
    {
        StartMap("BtnModeFree", "Ann", 1);
        Run("wait 3.2");
        AISoldier bot = Bots[0], other = Bots[1];
        bot.Location = new Vector3(-2.0f, 0.0f, -3.0f);
        bot.ControllPawn.RotateTowards(Vector3.right);
        // 180 degrees of view: 60 degrees off its facing is seen, 110 is not.
        foreach (float angle in new[] { 60.0f, 110.0f })
        {
            // The other bot stands 3 units away, at the given angle from +x measured toward +z.
            // With the bot facing +x, 60 degrees is seen and 110 is not.
            other.Location = bot.Location + 3.0f * new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 0.0f, Mathf.Sin(angle * Mathf.Deg2Rad));
            bot.UpdateWithVision(new List<AController> { other });
            Assert.Equal(60.0f == angle, Noticed(bot, other).WithinFOV);
        }
        // Makes the other bot the current enemy by reflection, so removing it must clear both the
        // target and the field-of-view flag.
        typeof(AIAgent).GetField("currEnemy", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bot, other);
        bot.RemoveOpponent(other);
        Assert.False(bot.IsTargetPresent);
        Assert.False(bot.IsTargetWithinFOV);
    }

    [Theory]
    [InlineData(0, 3)]
    [InlineData(0, -3)]
    [InlineData(3, 0)]
    [InlineData(-3, 0)]
    [InlineData(3, 3)]
    [InlineData(-2, -2)]
    public void StraightLine_WalksCellByCellOntoItsEnd_OnOpenGround(int dx, int dz)
    {
        StartMap("BtnModeFree", "Ann", 1);
        Vector3 from = new Vector3(-5.0f, 0.0f, -15.0f);
        Vector3 to = from + new Vector3(dx, 0.0f, dz);
        // The line comes back end first. It has max(|dx|, |dz|) + 1 points, for example 4 for (3,
        // 3) and 3 for (-2, -2). Each step moves exactly one cell along the longer axis.
        List<Vector3> line = new PathFinder().FindAStraightLine(from, to, 10);
        // Reversed: the end first, the start last.
        Assert.Equal(to, line[0]);
        Assert.Equal(from, line.Last());
        Assert.Equal(Math.Max(Math.Abs(dx), Math.Abs(dz)) + 1, line.Count);
        for (int i = 0; i < line.Count - 1; i++)
        {
            Assert.Equal(1.0f, Mathf.Max(Mathf.Abs(line[i].x - line[i + 1].x), Mathf.Abs(line[i].z - line[i + 1].z)));
        }
    }

    [Fact]
    public void AmmoPickup_ABotWantsOnlyAmmoThatFitsItsGun_AndWalksToIt()
    {
        StartMap("BtnModeFree", "Ann", 1);
        Run("wait 3.2", "key Alpha0");
        DroppedPickup_Ammo box = GameObject.Find("AmmoBox1").GetComponent<DroppedPickup_Ammo>();
        // Waits up to 10 s for the box to show.
        for (int i = 0; i < 100 && box.HasHidden; i++) Run("wait 0.1");
        AISoldier bot = Bots[0];
        // Weapon 1, with 60 rounds removed, so the bot has ammo to want.
        Weapon carbine = MonoSingleton<FactoryWeapons>.Instance.GiveOrSpawnWeapon(bot.ControllPawn, 1);
        carbine.RemoveAmmo(60);
        // The pawn is moved 2 units east of the box. The 0.02 s wait lets the move take effect
        // before the rating.
        bot.ControllPawn.transform.position = box.transform.position + new Vector3(2.0f, 0.0f, 0.0f);
        Run("wait 0.02");
        AIEval_PickupAmmo eval = new AIEval_PickupAmmo(1.0f, "ammo");
        box.SetPickupClass("ShotgunShells");
        // The same box rates 0 as ShotgunShells and above 0.5 as RifleClips.
        Assert.Equal(0.0f, eval.CalculateRating(bot));
        box.SetPickupClass("RifleClips");
        Assert.True(eval.CalculateRating(bot) > 0.5f);

        int spare = carbine.AmmunitionComponent.TotalRemainingAmmoForHUD;
        // Within 2 s the bot must take the box, which hides it, and gain spare ammo.
        Run("wait 2");
        Assert.True(box.HasHidden, "the bot did not take the ammo");
        Assert.True(carbine.AmmunitionComponent.TotalRemainingAmmoForHUD > spare);
    }

    [Fact]
    public void AStar_StopsBesideAWalledEnd_AndGivesAPartialPathWhenItsStepsRunOut()
    {
        StartMap("BtnModeFree", "Ann", 1);
        Assert.Equal("Map_FreeAll_Desert", SceneName);
        NavigationManager nav = NavigationManager.Instance;

        // Dune_W covers x -10.5 to -9.5, z -3 to 3: the cell (-10, 0) is walled.
        Vector3 walledEnd = new Vector3(-10.0f, 0.0f, 0.0f);
        List<Vector3> walled = nav.FindBestPathAStar(new Vector3(-13.0f, 0.0f, 0.0f), walledEnd);
        Assert.False(nav.isPassable(-10, 0));
        // The path ends on a free cell within 1.5 of the walled end, so on or beside a
        // neighbouring cell.
        Assert.True(nav.isPassable((int)walled.Last().x, (int)walled.Last().z));
        Assert.True(Flat(walled.Last(), walledEnd) <= 1.5f);

        // Across the map the 400 steps run out: the path leads part of the way.
        Vector3 from = new Vector3(-15.0f, 0.0f, -15.0f), far = new Vector3(15.0f, 0.0f, 15.0f);
        List<Vector3> partial = nav.FindBestPathAStar(from, far);
        Assert.NotEqual(far, partial.Last());
        // From (-15, -15) toward (15, 15), about 42 units apart. The partial path must end short
        // of the goal but at least 10 units closer to it.
        Assert.True(Flat(partial.Last(), far) < Flat(from, far) - 10.0f);
    }
    #endregion
}
