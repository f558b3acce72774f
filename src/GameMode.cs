/*
 * Abstract base for game modes. Subclasses supply start, restart and end logic, spawn-point choice
 * and death handling. The base collects scene spawn points and pickups, loads lifetime counters,
 * and creates, places and respawns bots. doBotSpawn builds a pawn through FactoryPawns and
 * attaches an AIPlayer or AISoldier controller. doBotAdd then places the bot with RestartPlayer
 * and registers it in AllControllers. doBotRespawn restarts one queued soldier every
 * RegenerationTime seconds. InitGame must run first because it creates the lists the other methods
 * use.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public abstract class GameMode : MonoEnhance
{
    public List<SpawnPoint> AllSpawnPoss { get; protected set; }
    public List<AController> AllControllers { get; protected set; }
    public List<DroppedPickup> AllDroppedPickups { get; protected set; }
    public AIPlayer thisPlayer { get; protected set; }
    /// <summary>
    /// Consumed from the front by doBotRespawn; nothing in this class adds to it.
    /// </summary>
    protected List<AISoldier> AllRespawnAgents { get; set; }

    public bool bTeamGame;
    public int PlayerTeam;
    public GameObject AllPawnContainer;
    public bool bShouldDropHealth;

    /// <summary>
    /// Lifetime counters loaded from DataTable in InitGame; GameHUD uses them to decide which hints
    /// to show.
    /// </summary>
    public int TotalKilledAgentCount { get; protected set; }
    public int KilledAgentCount { get; set; }

    protected int CurrAgentNums;
    protected int TotalAgentDeathCount;

    protected bool hasBegunPlay;
    protected DateTime lastInterval;
    protected int begunPlayCount;
    public int TotalBegunPlayCount { get; protected set; }
    public int BegunPlayCount { get { return begunPlayCount; } }

    /// <summary>
    /// Seconds between respawns. With the default 5, at most one queued soldier returns every 5
    /// seconds.
    /// </summary>
    public float RegenerationTime = 5.0f;

    public abstract void TickGame();
    public abstract void StartGame(string PlyName, int PlyID);
    public abstract void RestartGame(string PlyName, int PlyID);
    public abstract void OverGame();

    public abstract void InitBots();
    protected abstract SpawnPoint getSpawnPoint(int teamID, bool isLocalCtl);
    public abstract void doBotRemove(int nums);

    public abstract void OnPlayerDie();
    public abstract void OnSoldierDie(AIAgent thisAgent);
    public abstract void OnMonsterDie(AIMonster thisMonster);
    public abstract void OnTowerDie(AITower thisTower, bool isPrimary);

    public abstract void onBotSpawn(AIAgent thisAgent);

    /// <summary>
    /// FindObjectsOfType returns only active objects, so spawn points or pickups that are inactive
    /// at this moment are left out.
    /// </summary>
    public virtual void InitGame()
    {
        AllSpawnPoss = new List<SpawnPoint>();
        SpawnPoint[] spawnPoints = FindObjectsOfType<SpawnPoint>();
        foreach (SpawnPoint spawnPoint in spawnPoints)
        {
            AllSpawnPoss.Add(spawnPoint);
        }

        AllDroppedPickups = new List<DroppedPickup>();
        DroppedPickup[] allPickups = FindObjectsOfType<DroppedPickup>();
        foreach (DroppedPickup pickup in allPickups)
        {
            AllDroppedPickups.Add(pickup);
        }
        //TManufacturer_DataTable
        Singleton<TManufacturer_DataTable>.Instance.LoadAllTable();

        AllControllers = new List<AController>();
        AllRespawnAgents = new List<AISoldier>();
        // Counts bots added through doBotAdd; nothing here decrements it.
        CurrAgentNums = 0;

        hasBegunPlay = false;
        
        TotalBegunPlayCount = Singleton<DataTable>.Instance.GetTotalBegunPlayCount();
        TotalKilledAgentCount = Singleton<DataTable>.Instance.GetTotalKilledAgentCount();
    }

    public void EndGame()
    {
        if (null != thisPlayer)
        {
            // Removed from the list before the object is destroyed, so AllControllers never holds
            // a destroyed player.
            AllControllers.Remove(thisPlayer);
            Destroy(thisPlayer.gameObject);
        }
    }

    public virtual int RandomWeaponID(AIController aCtl)
    {
        return MonoSingleton<FactoryWeapons>.Instance.RandomWeaponID();
    }

    /// <summary>
    /// The controller is activated before it is moved and respawned. If no spawn point is found, it
    /// keeps its current location.
    /// </summary>
    public virtual void RestartPlayer(AIController aiCtl)
    {
        aiCtl.gameObject.SetActive(true);
        SpawnPoint spawnPoint = getSpawnPoint(aiCtl.AiTeam, aiCtl.IsLocalControll);
        if (null != spawnPoint)
        {
            aiCtl.Location = spawnPoint.GetSpawnPos();
        }
        aiCtl.Respawn();

        aiCtl.SpawnDefaultWeapon();
    }

    /// <summary>
    /// Returns null when the factory gives no pawn. onBotSpawn runs before AiName and AiTeam are
    /// assigned, so it sees the controller's earlier name and team.
    /// </summary>
    protected AIController doBotSpawn(string pawnName, int pawnID, int teamID, bool isLocalCtl = false)
    {
        ACharacter thisPawn = MonoSingleton<FactoryPawns>.Instance.CreatePawnByID(pawnID, Vector3.zero, Quaternion.identity);
        if (null != thisPawn)
        {
            AIController thisCtl = null;
            if (isLocalCtl)
            {
                thisCtl = thisPawn.gameObject.AddComponent<AIPlayer>();
            }
            else
            {
                thisCtl = thisPawn.gameObject.AddComponent<AISoldier>();
            }
            if (null != thisCtl)
            {
                thisCtl.Possess(thisPawn);
                onBotSpawn(thisCtl as AIAgent);
                thisCtl.AiName = pawnName;
                thisCtl.AiTeam = teamID;
            }

            if (null != AllPawnContainer)
            {
                // worldPositionStays is false, so the pawn keeps its local position under the
                // container.
                thisPawn.transform.SetParent(AllPawnContainer.transform, false);
            }
            return thisCtl;
        }
        return null;
    }

    /// <summary>
    /// Always creates a non-local bot and places it through RestartPlayer before adding it to
    /// AllControllers and counting it.
    /// </summary>
    public AIController doBotAdd(int teamID, int botID)
    {
        string botName = Singleton<DataTable>.Instance.RandomAIName();
        AIController thisCtl = doBotSpawn(botName, botID, teamID);
        if (null != thisCtl)
        {
            RestartPlayer(thisCtl);
            AllControllers.Add(thisCtl);

            CurrAgentNums++;
        }
        return thisCtl;
    }

    /// <summary>
    /// The loop never exits, so it runs until the owning coroutine is stopped. A null entry at the
    /// front is removed without a respawn.
    /// </summary>
    public IEnumerator doBotRespawn()
    {
        while (true)
        {
            yield return new WaitForSeconds(RegenerationTime);
            if (0 < AllRespawnAgents.Count)
            {
                AISoldier thisAgent = AllRespawnAgents[0];
                AllRespawnAgents.RemoveAt(0);
                if (null != thisAgent)
                {
                    RestartPlayer(thisAgent);
                }
            }
        }
    }

    public void NotifyKilled(AController Killer, AController Killed, ACharacter byPawn)
    {
        if (null != Killer && null != Killed)
        {
        }
    }
}
