/*
 * Plays the Dota mode through the host's StartMap, Run and Show commands, then checks the rules
 * for tower invincibility, boss drops and spawner refill. Each test starts the map, lets the
 * countdown pass with timed waits, and reads the mode's state through the Dota and Tower helpers.
 * Dota casts the GameManager's current mode, and Tower looks a tower up by object name. Every hit
 * goes through HitByPlayer, so the player's pawn is the source of each kill. Private spawner and
 * pickup fields are read by reflection, and the slot arrays fetched that way are watched live as
 * the waits advance.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// J12 Dota, played through the start program's own Map_Dota and typed commands, then the rules
/// the match rests on: tower invincibility order and spawner slot refill.
/// </summary>
public class DotaTests : HostTestBase
{
    #region Helpers
    /// <summary>
    /// Casts the current mode on every read, so it is only usable after StartMap has loaded the
    /// Dota map; on another mode the cast throws.
    /// </summary>
    private static GameMode_Dota Dota { get { return (GameMode_Dota)GameManager.Instance.thisGMode; } }

    private static AITower Tower(string name)
    {
        // Single throws unless exactly one tower in AllTowers carries that name.
        return Dota.AllTowers.Single(t => t.name == name);
    }

    /// <summary>A lethal hit on that body, dealt by the player's pawn.</summary>
    private static void HitByPlayer(ATargetable body, int amount)
    {
        // Passes the player's pawn object as the damage source, the body's own location as the hit
        // point and no impulse, so kills and score go to the player, which the over screen checks
        // rely on.
        body.TakeDamage(amount, Player.ControllTarget.gameObject, body.Location, Vector3.zero);
    }
    #endregion

    #region Job
    [Fact]
    public void J12_Match_EnemyPrimaryTowerFalls_OverScreen_ThenRestartLoadsTheMenu()
    {
        StartMap("BtnModeDota", "Ann", 1);
        Assert.Contains("text CountNum: 3", Show());

        // The 3.5 s wait clears the three-second countdown, so the player and both teams exist
        // before the key presses and the counts below.
        Run("wait 3.5", "key Alpha0", "key Alpha7");
        Assert.Equal(0, Player.AiTeam);
        // Four soldiers of the player's team and five of the red team are among the mode's
        // controllers, and the player is team 0.
        Assert.Equal(4, Dota.AllControllers.OfType<AISoldier>().Count(b => b.AiTeam == Dota.PlayerTeam));
        Assert.Equal(5, Dota.AllControllers.OfType<AISoldier>().Count(b => b.AiTeam == Dota.RedTeam));
        string screen = Show();
        Assert.Contains("character Ann, team 0", screen);
        // While its previous towers stand, the red primary is listed with full health and the
        // invincible mark.
        Assert.Contains("tower TowerRedPrimary, team 1, at (0.0, 17.0), health 500/500 (invincible)", screen);

        // A red lane tower falls to the player; the red primary can then be hurt and falls too.
        HitByPlayer(Tower("TowerRedMid").ControllTarget, 10000);
        // After 0.3 s the fallen tower is off the screen list. The primary's line now ends right
        // after its health, which the newline proves; carriage returns are stripped so the match
        // works on either line ending.
        Run("wait 0.3");
        screen = Show();
        Assert.DoesNotContain("tower TowerRedMid", screen);
        Assert.Contains("tower TowerRedPrimary, team 1, at (0.0, 17.0), health 500/500\n", screen.Replace("\r", ""));
        HitByPlayer(Tower("TowerRedPrimary").ControllTarget, 10000);

        // The over screen is still absent 1.4 s after the primary falls and present by 1.8 s, so
        // the game over comes after a delay, not at once.
        Run("wait 1.4");
        Assert.DoesNotContain("text GameOver", Show());
        Run("wait 0.4");
        screen = Show();
        int score = Player.CurrentScore;
        Assert.True(score > 0);
        Assert.Contains("text GameOver: GAME OVER", screen);
        Assert.Contains("text OverScore: " + score, screen);
        Assert.Contains("text OverBest: BEST: " + score, screen);
        Assert.Contains("text OverKilled:  x 0", screen);
        Assert.Contains("text OverTime:", screen);
        // The same score is shown as the best and saved under the Dota best-score key.
        Assert.Equal(score, PlayerPrefs.GetInt("BestScore_Dota"));
        // The over screen sets the time scale to 0, so a one-second wait leaves Time.time
        // unchanged.
        Assert.Equal(0f, Time.timeScale);
        float stopped = Time.time;
        Run("wait 1");
        Assert.Equal(stopped, Time.time);

        // Restart loads the menu and the clock runs again: Time.time passes the stopped value by
        // more than half of the one-second wait.
        Run("click BtnRestart", "wait 1");
        Assert.Equal("MenuScene", SceneName);
        Assert.True(Time.time > stopped + 0.5f);
        Assert.DoesNotContain("[exception]", Log);
        // The towers' guns stay on their turrets: no parenting error.
        Assert.DoesNotContain("[error]", Log);
    }
    #endregion

    #region Rules
    [Fact]
    public void Towers_PrimaryInvincibleUntilOneOfItsPrevTowersFalls_FallenTowerExplodesHidesAndLeaves()
    {
        StartMap("BtnModeDota", "Ann", 2);
        Run("wait 3.2");
        AITower redWest = Tower("TowerRedWest");
        AITower redPrimary = Tower("TowerRedPrimary");
        AITower bluePrimary = Tower("TowerBluePrimary");

        // After the mode's Respawn: lane towers are open, primaries (with PrevTowers) invincible.
        Assert.False(redWest.ControllTarget.IsInvincible);
        // Both primaries start invincible, and only the red one loses that below.
        Assert.True(redPrimary.ControllTarget.IsInvincible);
        Assert.True(bluePrimary.ControllTarget.IsInvincible);
        // A hit on an invincible tower is dropped, so health stays at its 500 maximum.
        HitByPlayer(redPrimary.ControllTarget, 100);
        Assert.Equal(500, redPrimary.ControllTarget.Health);

        // Counted before the hit, so exactly one new explosion appears during TakeDamage itself,
        // before any wait.
        int explosions = Engine.LiveObjects().Count(go => go.name == "Explosion(Clone)");
        HitByPlayer(redWest.ControllTarget, 10000);
        Assert.Equal(explosions + 1, Engine.LiveObjects().Count(go => go.name == "Explosion(Clone)"));
        // After 0.2 s the fallen tower is inactive and no longer among the mode's controllers.
        Run("wait 0.2");
        Assert.False(redWest.gameObject.activeSelf);
        Assert.DoesNotContain(redWest, Dota.AllControllers);
        // The west tower was one of the red primary's previous towers, so the red primary opens
        // while the blue one stays shut; the same 100 hit now takes it from 500 to 400.
        Assert.False(redPrimary.ControllTarget.IsInvincible);
        Assert.True(bluePrimary.ControllTarget.IsInvincible);
        HitByPlayer(redPrimary.ControllTarget, 100);
        Assert.Equal(400, redPrimary.ControllTarget.Health);

        // Only a primary tower ends the match.
        Run("wait 2");
        // Two seconds on, the time scale is still 1, so losing a lane tower does not stop the
        // match.
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("text GameOver", Show());
    }

    [Fact]
    public void Boss_DropsABigHealthPackOrACrateOfItsGun()
    {
        StartMap("BtnModeDota", "Ann", 1);
        AISpawner_Boss spawner = UnityEngine.Object.FindObjectsOfType<AISpawner_Boss>().Single();
        // A one-second spawn timer brings the boss back quickly between kills.
        spawner.spawnTimer = 1.0f;
        Run("wait 3.5", "key Alpha0");
        // The reflected value is the spawner's own array, so slot 0 shows each new boss as the
        // spawner fills it.
        AIMonster[] slots = (AIMonster[])typeof(AISpawner_Boss).GetField("spawnList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(spawner);
        FieldInfo valueField = typeof(DroppedPickup).GetField("Value", BindingFlags.NonPublic | BindingFlags.Instance);
        System.Collections.Generic.HashSet<string> drops = new System.Collections.Generic.HashSet<string>();
        // Up to ten boss kills, stopping early once two different drop types have been seen.
        for (int i = 0; i < 10 && drops.Count < 2; i++)
        {
            // Waits up to 4 s, in 0.1 s steps, for slot 0 to hold a live boss.
            for (int w = 0; w < 40 && !(null != slots[0] && slots[0].IsAlive); w++) Run("wait 0.1");
            AIMonster boss = slots[0];
            Assert.True(boss.GParamPtr.IsBoss);
            int gun = boss.ControllPawn.CurrWeapon.WeaponID;
            Vector3 at = boss.Location;
            HitByPlayer(boss.ControllTarget, 100000);
            // The boss's drop is the shown, unhidden, non-money pickup lying within 0.01 of the
            // boss's last spot in the ground plane; Single fails on none or several.
            DroppedPickup drop = UnityEngine.Object.FindObjectsOfType<DroppedPickup>()
                .Single(d => d.IsDropped && !d.HasHidden && !(d is DroppedPickup_Money) && (d.transform.position - at).Size2D() < 0.01f);
            // Either a big health pack or a weapon crate whose private Value equals the boss's
            // current weapon ID.
            Assert.True(drop.name.StartsWith("BigHealthPack") || (drop is DroppedPickup_Weapon && gun == (int)valueField.GetValue(drop)), "the boss dropped " + drop.name);
            drops.Add(drop.GetType().Name);
            // Deactivating the drop keeps it out of the next round's search.
            drop.gameObject.SetActive(false);
        }
        // Both drop types turned up within the ten kills.
        Assert.Equal(2, drops.Count);
    }

    [Fact]
    public void Spawner_DeadMonstersSlotIsRefilledAfterSpawnTimer()
    {
        StartMap("BtnModeDota", "Ann", 1);
        AISpawner field = UnityEngine.Object.FindObjectsOfType<AISpawner>().Single(s => s.name == "SpawnerField");
        // A two-second spawn timer fixes when the emptied slot refills.
        field.spawnTimer = 2.0f;
        FieldInfo listField = typeof(AISpawner).GetField("spawnList", BindingFlags.NonPublic | BindingFlags.Instance);
        AIMonster[] slots = (AIMonster[])listField.GetValue(field);

        Run("wait 3.5");
        // After the countdown every slot of the field spawner holds a live monster.
        Assert.All(slots, m => Assert.True(null != m && m.IsAlive));
        AIMonster dead = slots[0];
        HitByPlayer(dead.ControllTarget, 10000);

        // The slot empties when the monster is announced dead (0.7 s), and refills spawnTimer later.
        Run("wait 0.8");
        // Traced from the kill, 0.7 s plus the 2 s timer gives a refill at 2.7 s. The slot is
        // empty at 0.8 s and still empty at 2.4 s, then filled by 2.9 s.
        Assert.Null(slots[0]);
        Assert.DoesNotContain(dead, Dota.AllControllers);
        Run("wait 1.6");
        Assert.Null(slots[0]);
        Run("wait 0.5");
        Assert.NotNull(slots[0]);
        Assert.True(slots[0].IsAlive);
        // The new monster takes the spawner's team and is registered with the mode.
        Assert.Equal(field.IDTeam, slots[0].AiTeam);
        Assert.Contains(slots[0], Dota.AllControllers);
    }
    #endregion
}
