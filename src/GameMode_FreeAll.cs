using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Free-for-all mode: every bot gets its own team ID, and each player kill can add one more bot, up
/// to MaxEnemiesNums.
/// </summary>
public class GameMode_FreeAll : GameMode
{
    #region Fields

    protected int   spawnPosIdx = 0;
    protected int   playerSpawnIdx = -1;
    protected int   currTeamID = -1;

    public int  MaxEnemiesNums = 31;
    public int  InitialEnemiesNums = 4;

    #endregion

    #region Implement GameMode

    public override void InitGame() 
    {
        base.InitGame();
        // in single play game, ShouldDropHealth is true.
        bShouldDropHealth = true;
    }

    /// <summary>
    /// Team IDs start one above PlayerTeam and rise with each bot, so no two bots share a team.
    /// InitialEnemiesNums is capped by MaxEnemiesNums.
    /// </summary>
    public override void InitBots() 
    {
        int num_Spawn = Mathf.Min(InitialEnemiesNums, MaxEnemiesNums);
        spawnPosIdx = 0;
        playerSpawnIdx = -1;
        currTeamID = PlayerTeam + 1;
        CurrAgentNums = 0;
        KilledAgentCount = 0;
        TotalAgentDeathCount = 0;

        int id_offset = CurrAgentNums;
        for (int indx = 0; num_Spawn > indx; indx++)
        {
            doBotAdd(currTeamID++, id_offset++);
        }
    }


    public override void TickGame() 
    {
    }

    /// <summary>
    /// begunPlayCount is set to -1 because RestartGame increments it, which leaves the first play
    /// at 0.
    /// </summary>
    public override void StartGame(string PlyName, int PlyID)
    {
        this.hasBegunPlay = true;
        this.begunPlayCount = -1;
        TotalAgentDeathCount = 0;

        RestartGame(PlyName, PlyID);
    }

    public override void RestartGame(string PlyName, int PlyID)
    {
        int prevMoneys = 0;
        if (null != thisPlayer)
        {
            prevMoneys = thisPlayer.CurrentMoneys;

            AllControllers.Remove(thisPlayer);
            GameObject.Destroy(thisPlayer.gameObject);
        }

        int teamID = PlayerTeam;
        playerSpawnIdx = -1;
        // A PlyID of -1 asks for a pawn chosen from the total play count.
        if (PlyID == -1)
            PlyID = Singleton<NewComberTutorial>.Instance.Random_PlayerPawnID(TotalBegunPlayCount);
        AIController newPlayer = doBotSpawn(PlyName, PlyID, teamID, true);

        // Controller
        AllControllers.Add(newPlayer);
        thisPlayer = newPlayer as AIPlayer;
        RestartPlayer(thisPlayer);
        thisPlayer.CurrentMoneys = prevMoneys;
        begunPlayCount ++;
        TotalBegunPlayCount ++;
        Singleton<DataTable>.Instance.SetTotalBegunPlayCount(TotalBegunPlayCount);
        KilledAgentCount = 0;
        lastInterval = System.DateTime.Now;

        // Reinit Something, Reset, Register...
        Singleton<GlobalDifficulty>.Instance.AdjustBaseDifficulty(TotalKilledAgentCount, TotalBegunPlayCount);

        // Analytics
        Singleton<GameAnalyticsReport>.Instance.doAdjustDifficultyReport(Singleton<GlobalDifficulty>.Instance.BaseDiff);
    }

    public override void OverGame() 
    {
    }

    /// <summary>
    /// While total player kills are 5 or fewer, bots get weapons from the new-player pool. The
    /// local player takes the tutorial weapon unless that returns -1.
    /// </summary>
    public override int RandomWeaponID(AIController aCtl)
    {
        if (!aCtl.IsLocalControll && ((TotalKilledAgentCount) <= 5))
        {
            return MonoSingleton<FactoryWeapons>.Instance.RandomNewComber_WeaponID();
        }
        else
        {
            if (aCtl.IsLocalControll)
            {
                int playerWeaponID = Singleton<NewComberTutorial>.Instance.Random_PlayerWeaponID(TotalBegunPlayCount);
                if (-1 != playerWeaponID)
                    return playerWeaponID;
            }
            return base.RandomWeaponID(aCtl);
        }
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
        int weaponID = RandomWeaponID(aiCtl);
        MonoSingleton<FactoryWeapons>.Instance.GiveOrSpawnWeapon(aiCtl.ControllPawn, weaponID);
    }

    /// <summary>
    /// Removes up to nums bots but never goes below InitialEnemiesNums. Bots waiting to respawn are
    /// removed first, then live agents from the front of AllControllers.
    /// </summary>
    public override void doBotRemove (int nums)
    {
        // destroy enemies for fixed value in this level.
        int destroy_5 = Mathf.Min(nums, this.CurrAgentNums - InitialEnemiesNums);
        // respawn agent first.
        int destroyNum = Mathf.Min(AllRespawnAgents.Count, destroy_5);
        for (int indx = destroyNum; indx > 0; indx--)
        {
            AIAgent bot_first = AllRespawnAgents[0];
            AllRespawnAgents.RemoveAt(0);
            AllControllers.Remove(bot_first);
            GameObject.Destroy(bot_first.gameObject);
            this.CurrAgentNums--;
        }
        // then destroy other agents.
        destroy_5 -= destroyNum;
        int cix = 0;
        for (int indx = 0; destroy_5 > indx; indx++)
        {
            // cix is stepped back after a RemoveAt so the same index is checked again, because the
            // list has shifted.
            AIAgent agent = AllControllers[cix] as AIAgent;
            if (null != agent)
            {
                AllControllers.RemoveAt(cix);
                GameObject.Destroy(agent.gameObject);
                this.CurrAgentNums--;
                cix--;
            }
            cix++;
        }
    }

    /// <summary>
    /// Spawn points are handed out round-robin. A bot skips the point the player last used, so a
    /// bot never spawns on the player's point.
    /// </summary>
    protected override SpawnPoint getSpawnPoint(int teamID, bool isLocalCtl)
    {
        int poss_count = this.AllSpawnPoss.Count;
        if (0 < poss_count)
        {
            while(true)
            {
                int pix = spawnPosIdx;
                pix  %= poss_count;
                spawnPosIdx = (++spawnPosIdx) % poss_count;
                // With a single spawn point the bot shares it with the player.
                if ((!isLocalCtl) && (pix == playerSpawnIdx) && (1 < poss_count))
                {
                    Debug.Log("Skip playerSpawnIdx = " + playerSpawnIdx);
                    continue;
                }
                if (isLocalCtl)
                {
                    playerSpawnIdx = pix;
                    Debug.Log("playerSpawnIdx = " + playerSpawnIdx);
                }
                return this.AllSpawnPoss[pix];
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
        if (null == soldier)
            return;

        this.AllRespawnAgents.Add(soldier);
        TotalAgentDeathCount++;
        bool IsSuccessKiller = false;
        if ((null != thisAgent) && (null != thisAgent.LastKiller) && (thisPlayer == thisAgent.LastKiller))
        {
            IsSuccessKiller = true;
            KilledAgentCount++;
            TotalKilledAgentCount++;
            Singleton<DataTable>.Instance.SetTotalKilledAgentCount(TotalKilledAgentCount);
            Singleton<GlobalDifficulty>.Instance.AdjustDifficulty(KilledAgentCount);
        }

        // Each player kill adds one bot while under the cap and cuts RegenerationTime by 0.5 down
        // to a floor of 1. For example, 3 drops to 2.5.
        if (IsSuccessKiller && (MaxEnemiesNums > this.CurrAgentNums))
        {
            doBotAdd(currTeamID++, this.CurrAgentNums);

            this.RegenerationTime = Mathf.Max(1f, this.RegenerationTime-0.5f);
        }
    }

    public override void OnPlayerDie()
    {
        // Game over, You lost.
        StartCoroutine(doDelayAction(0.5f, delegate(){
            Messenger<int, int>.Broadcast(MessageTypes.GameOver, 1, KilledAgentCount);
        }));   
    }

    public override void OnMonsterDie(AIMonster thisMonster)
    {
    }

    public override void OnTowerDie(AITower thisTower, bool isPrimar)
    {
    }

    #endregion
}
