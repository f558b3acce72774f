/*
 * Runs a free-for-all match in which each bot gets its own team id, so every bot is hostile to
 * every other one and to the player. InitBots creates the starting bots. StartGame and RestartGame
 * spawn the player, carrying money across restarts and re-basing GlobalDifficulty. getSpawnPoint
 * hands out spawn points in a round-robin while keeping bots off the player's last point. Each
 * kill by the player can add another bot, up to MaxEnemiesNums, and shortens RegenerationTime.
 * doBotRemove trims bots back toward InitialEnemiesNums, taking queued respawns first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMode_FreeAll : GameMode
{
    #region Fields

    /// <summary>
    /// Round-robin cursor into AllSpawnPoss. It always holds the next index to hand out.
    /// </summary>
    protected int   spawnPosIdx = 0;
    /// <summary>
    /// Index of the spawn point last given to the player, or -1 when none has been given since the
    /// last reset.
    /// </summary>
    protected int   playerSpawnIdx = -1;
    /// <summary>
    /// Next team id to hand out; it is incremented for every bot added.
    /// </summary>
    protected int   currTeamID = -1;

    /// <summary>
    /// Upper bound on bots that player kills can grow the match to. InitialEnemiesNums is also the
    /// floor that doBotRemove will not go below.
    /// </summary>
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

    public override void InitBots() 
    {
        // With the defaults, min(4, 31) gives 4 starting bots. If PlayerTeam is 0, they receive
        // teams 1, 2, 3 and 4 and IDs 0 to 3.
        int spawnCount = Mathf.Min(InitialEnemiesNums, MaxEnemiesNums);
        spawnPosIdx = 0;
        playerSpawnIdx = -1;
        currTeamID = PlayerTeam + 1;
        CurrAgentNums = 0;
        KilledAgentCount = 0;
        TotalAgentDeathCount = 0;

        int botID = CurrAgentNums;
        for (int indx = 0; spawnCount > indx; indx++)
        {
            doBotAdd(currTeamID++, botID++);
        }
    }


    public override void TickGame() 
    {
    }

    public override void StartGame(string PlyName, int PlyID)
    {
        // hasBegunPlay is set before RestartGame, so RestartPlayer never zeroes score or money
        // here. begunPlayCount starts at -1 so the increment in RestartGame leaves it at 0 after
        // the first start.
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
        // A PlyID of -1 lets the tutorial helper choose the pawn from the total play count.
        if (PlyID == -1)
            PlyID = Singleton<NewComberTutorial>.Instance.Random_PlayerPawnID(TotalBegunPlayCount);
        AIController newPlayer = doBotSpawn(PlyName, PlyID, teamID, true);

        // Controller
        AllControllers.Add(newPlayer);
        thisPlayer = newPlayer as AIPlayer;
        RestartPlayer(thisPlayer);
        // Only money carries across restarts; score is not restored here.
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

    public override int RandomWeaponID(AIController aCtl)
    {
        // Bots get newcomer weapons until the player has made more than 5 kills in total. The
        // player gets the tutorial weapon unless that returns -1, which falls through to the base
        // choice.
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

    public override void doBotRemove (int nums)
    {
        // destroy enemies for fixed value in this level.
        int removeCount = Mathf.Min(nums, this.CurrAgentNums - InitialEnemiesNums);
        // respawn agent first.
        int queuedRemoveCount = Mathf.Min(AllRespawnAgents.Count, removeCount);
        // Queued respawns are removed first. Example: nums 3, CurrAgentNums 7 and
        // InitialEnemiesNums 4 give removeCount 3. With 1 queued bot, 1 is removed here and 2
        // remain for the next loop. A negative removeCount runs neither loop.
        for (int indx = queuedRemoveCount; indx > 0; indx--)
        {
            AIAgent queuedBot = AllRespawnAgents[0];
            AllRespawnAgents.RemoveAt(0);
            AllControllers.Remove(queuedBot);
            GameObject.Destroy(queuedBot.gameObject);
            this.CurrAgentNums--;
        }
        // then destroy other agents.
        removeCount -= queuedRemoveCount;
        // The second phase walks AllControllers from the front and destroys only entries that are
        // AIAgent.
        int listIdx = 0;
        for (int indx = 0; removeCount > indx; indx++)
        {
            // listIdx is stepped back after a RemoveAt so the same index is checked again, because the
            // list has shifted.
            AIAgent agent = AllControllers[listIdx] as AIAgent;
            if (null != agent)
            {
                AllControllers.RemoveAt(listIdx);
                GameObject.Destroy(agent.gameObject);
                this.CurrAgentNums--;
                listIdx--;
            }
            listIdx++;
        }
    }

    protected override SpawnPoint getSpawnPoint(int teamID, bool isLocalCtl)
    {
        int pointCount = this.AllSpawnPoss.Count;
        if (0 < pointCount)
        {
            // The loop ends because, with more than one point, only the player's index is ever
            // skipped. With one point, nothing is skipped.
            while(true)
            {
                int pointIdx = spawnPosIdx;
                pointIdx  %= pointCount;
                // The cursor advances before the skip test, so a skipped index is not offered
                // again on the next call. Example: 3 points with playerSpawnIdx 1 and cursor 1
                // give a bot point 2, and the cursor ends at 0.
                spawnPosIdx = (++spawnPosIdx) % pointCount;
                // With a single spawn point the bot shares it with the player.
                if ((!isLocalCtl) && (pointIdx == playerSpawnIdx) && (1 < pointCount))
                {
                    Debug.Log("Skip playerSpawnIdx = " + playerSpawnIdx);
                    continue;
                }
                if (isLocalCtl)
                {
                    // The player's point is recorded so that later bot spawns avoid it.
                    // RestartGame clears it to -1 before spawning the player.
                    playerSpawnIdx = pointIdx;
                    Debug.Log("playerSpawnIdx = " + playerSpawnIdx);
                }
                return this.AllSpawnPoss[pointIdx];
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
        bool isPlayerKill = false;
        if ((null != thisAgent) && (null != thisAgent.LastKiller) && (thisPlayer == thisAgent.LastKiller))
        {
            isPlayerKill = true;
            KilledAgentCount++;
            TotalKilledAgentCount++;
            Singleton<DataTable>.Instance.SetTotalKilledAgentCount(TotalKilledAgentCount);
            Singleton<GlobalDifficulty>.Instance.AdjustDifficulty(KilledAgentCount);
        }

        // A new bot is added only for player kills while under the cap. It takes the next team id
        // and CurrAgentNums as its ID.
        if (isPlayerKill && (MaxEnemiesNums > this.CurrAgentNums))
        {
            doBotAdd(currTeamID++, this.CurrAgentNums);

            // Each added bot shortens RegenerationTime by 0.5 down to a floor of 1; for example
            // 3.0 becomes 2.5.
            this.RegenerationTime = Mathf.Max(1f, this.RegenerationTime-0.5f);
        }
    }

    public override void OnPlayerDie()
    {
        // Game over, You lost.
        StartCoroutine(doDelayAction(0.5f, delegate(){
            // GameOver is broadcast half a second after the player's death and carries the kills
            // made in this life.
            Messenger<int, int>.Broadcast(MessageTypes.GameOver, 1, KilledAgentCount);
        }));   
    }

    public override void OnMonsterDie(AIMonster thisMonster)
    {
    }

    public override void OnTowerDie(AITower thisTower, bool isPrimary)
    {
    }

    #endregion
}
