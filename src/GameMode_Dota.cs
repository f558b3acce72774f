/*
 * Runs a two-team match in which the player's side and a red side of bots fight over towers that
 * are placed in the scene. InitGame gathers every AITower and AISpawner in the scene. StartGame
 * spawns the player and fills both teams, giving each added soldier a battle-front index. Soldier
 * deaths are queued for respawn and, when the player made the kill, raise the session difficulty
 * through GlobalDifficulty. The player's death hands off to the match HUD, and losing the primary
 * tower broadcasts GameOver.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMode_Dota : GameMode
{
    #region Fields

    /// <summary>
    /// Team id of the opposing side; its members are added in StartGame.
    /// </summary>
    public int  RedTeam = GlobalConst.TEAM_RED;
    /// <summary>
    /// Bots per side at start. The player's team gets one fewer because the player fills the last
    /// slot.
    /// </summary>
    public int  TeamInitNums = 5;
    public int  TeamMaxNums = 10;

    protected RegulatorTimer    rtArbitration;

    #endregion

    #region Properties

    public List<AITower> AllTowers { get; protected set; }

    public List<AISpawner> AllSpawners { get; protected set; }

    #endregion

    #region AutomaticRefresh

    #endregion

    #region Implement GameMode

    public override void InitGame()
    {
        // Init Fields
        rtArbitration = new RegulatorTimer(1);

        // This is set before base.InitGame, so it is already true during the base setup.
        this.bTeamGame = true;

        base.InitGame();

        AllTowers = new List<AITower>();
        AITower[] searchedTowers = GameObject.FindObjectsOfType<AITower>();
        foreach (AITower searched in searchedTowers)
        {
            // Each tower is respawned and also registered in AllControllers, so it is handled
            // alongside the soldiers and the player.
            searched.Respawn();
            AllTowers.Add(searched);
            AllControllers.Add(searched);
        }

        AllSpawners = new List<AISpawner>();
        AISpawner[] searchedSpawners = GameObject.FindObjectsOfType<AISpawner>();
        // Spawners are only collected here; this class does nothing else with them.
        foreach (AISpawner searched in searchedSpawners)
        {
            AllSpawners.Add(searched);
        }
    }

    /// <summary>
    /// No bots are spawned at this point; both teams are filled in StartGame once the player
    /// exists.
    /// </summary>
    public override void InitBots()
    {
        CurrAgentNums = 0;
        TotalAgentDeathCount = 0;
    }

    public override void TickGame()
    {
    }

    public override void OverGame()
    {
    }

    public override void StartGame(string PlyName, int PlyID)
    {
        int teamID = PlayerTeam;
        AIController newPlayer = doBotSpawn(PlyName, PlyID, teamID, true);
        // Controller
        AllControllers.Add(newPlayer);
        thisPlayer = newPlayer as AIPlayer;
        // hasBegunPlay is still false here, so RestartPlayer zeroes score and money for the first
        // life.
        RestartPlayer(thisPlayer);
        // Reinit Something, Reset, Register...
        Singleton<GlobalDifficulty>.Instance.AdjustBaseDifficulty(TotalKilledAgentCount, TotalBegunPlayCount);
        // Team
        doAddTeamMember(PlayerTeam, TeamInitNums - 1);
        // With TeamInitNums = 5, the player's side gets 4 bots plus the player and the red side
        // gets 5 bots, for 5 against 5.
        doAddTeamMember(RedTeam, TeamInitNums);
        hasBegunPlay = true;
        begunPlayCount = 0;
        TotalBegunPlayCount++;
        Singleton<DataTable>.Instance.SetTotalBegunPlayCount(TotalBegunPlayCount);
        KilledAgentCount = 0;
        TotalAgentDeathCount = 0;

        lastInterval = System.DateTime.Now;
    }

    protected void doAddTeamMember(int TeamID, int TeamNums)
    {
        // frontOffset is read once before any member is added, and bot IDs run consecutively from
        // CurrAgentNums at the time of the call.
        int frontOffset = AllControllers.Count;
        int currCtlIDOffset = CurrAgentNums;
        for (int indx = 0; TeamNums > indx; indx++)
        {
            AISoldier newMember = doBotAdd(TeamID, currCtlIDOffset++) as AISoldier;
            if (null != newMember)
            {
                // Members are spread over three fronts in turn. With frontOffset 7, indexes 0, 1,
                // 2, 3 get fronts 1, 2, 0, 1.
                int battleFrontID = (indx + frontOffset) % 3;
                newMember.IDBattleFront = battleFrontID;
            }
        }
    }

    public override void RestartGame(string PlyName, int PlyID)
    {
        // Score and money are read before the old player object is destroyed, so they carry into
        // the new pawn.
        int prevScore = (null != thisPlayer) ? thisPlayer.CurrentScore : 0;
        int prevMoneys = (null != thisPlayer) ? thisPlayer.CurrentMoneys : 0;
        if (null != thisPlayer)
        {
            AllControllers.Remove(thisPlayer);
            GameObject.Destroy(thisPlayer.gameObject);
        }

        int teamID = PlayerTeam;
        AIController newPlayer = doBotSpawn(PlyName, PlyID, teamID, true);
        // Controller
        AllControllers.Add(newPlayer);
        thisPlayer = newPlayer as AIPlayer;
        RestartPlayer(thisPlayer);
        // The values are restored after RestartPlayer, so any reset done there does not lose them.
        thisPlayer.CurrentScore = prevScore;
        thisPlayer.CurrentMoneys = prevMoneys;
        begunPlayCount++;
        TotalBegunPlayCount++;
        Singleton<DataTable>.Instance.SetTotalBegunPlayCount(TotalBegunPlayCount);
        Singleton<GlobalDifficulty>.Instance.AdjustBaseDifficulty(TotalKilledAgentCount, TotalBegunPlayCount);
    }

    public override int RandomWeaponID(AIController aCtl)
    {
        return MonoSingleton<FactoryWeapons>.Instance.RandomWeaponID(false, false, false);
    }

    public override void RestartPlayer(AIController aiCtl)
    {
        base.RestartPlayer(aiCtl);
        if (!hasBegunPlay) 
        {
            aiCtl.CurrentScore = 0;
            aiCtl.CurrentMoneys = 0;
            if (!aiCtl.IsLocalControll)
            {
                aiCtl.CurrentMoneys *= Singleton<GlobalDifficulty>.Instance.Ratio_MoneyFactor;
            }
        }
        MonoSingleton<FactoryWeapons>.Instance.GiveOrSpawnWeapon(aiCtl.ControllPawn, RandomWeaponID(aiCtl));
    }

    public override void doBotRemove (int nums)
    {
    }

    protected override SpawnPoint getSpawnPoint(int teamID, bool isLocalCtl)
    {
        // Negative team ids such as TEAM_FREE2ALL (-1) are clamped to 0. The first spawn point
        // with a matching TeamID is returned, or null if none matches.
        teamID = Mathf.Max(teamID, 0);
        foreach(SpawnPoint searched in AllSpawnPoss)
        {
            if (searched.TeamID == teamID)
            {
                return searched;
            }
        }
        return null;
    }

    public override void onBotSpawn(AIAgent thisAgent)
    {
        AISoldier soldier = thisAgent as AISoldier;
        if (null != soldier)
        {
            AIThinkHelper.Resetup_FreeAll(soldier.ThinkerPtr);
        }
    }

    public override void OnSoldierDie(AIAgent thisAgent)
    {
        AISoldier soldier = thisAgent as AISoldier;
        if (null != soldier)
        {
            TotalAgentDeathCount++;
            this.AllRespawnAgents.Add(soldier);
            // Only kills made by the player count toward KilledAgentCount, the saved total and the
            // session difficulty.
            if ((null != thisAgent) && (null != thisAgent.LastKiller) && (thisPlayer == thisAgent.LastKiller))
            {
                KilledAgentCount++;
                TotalKilledAgentCount++;
                Singleton<DataTable>.Instance.SetTotalKilledAgentCount(TotalKilledAgentCount);
                Singleton<GlobalDifficulty>.Instance.AdjustDifficulty(KilledAgentCount);
            }
        }
    }

    public override void OnPlayerDie()
    {
        // Game over, You lost.
        MonoSingleton<GameHUD>.Instance.DoMatchGame();
    }

    public override void OnMonsterDie(AIMonster thisMonster)
    {
    }

    public override void OnTowerDie(AITower thisTower, bool isPrimary)
    {
        // Game over, You win.
        if (isPrimary)
            StartCoroutine(doDelayAction(1.5f, delegate(){
                // Only the primary tower ends the match, after a 1.5 second delay; other tower
                // deaths do nothing.
                Messenger<int, int>.Broadcast(MessageTypes.GameOver, 1, KilledAgentCount);
            }));   
    }

    #endregion
}
