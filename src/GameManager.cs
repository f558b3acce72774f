/*
 * Routes game-flow Messenger events to the GameMode component on the same object and to GameHUD,
 * and forwards joystick input to the local player. Start subscribes to the flow and death messages
 * and initialises the mode, then the HUD, then the bots. StartGame and RestartGame re-read
 * thisPlayer from the mode before the camera and HUD use it. Every Toggle method ignores input
 * while no player exists or the player is dead. Soldiers that die are only deactivated, while
 * monsters and towers are removed from the mode's controller list and despawned.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class GameManager : MonoSingleton<GameManager>
{
    /// <summary>
    /// Filled in Awake, so it is already set when Start or any message handler uses it.
    /// </summary>
    [HideInInspector]
    public GameMode thisGMode { get; protected set; }
    public AIPlayer thisPlayer { get; protected set; }

    private void Awake()
    {
        thisGMode = GetComponent<GameMode>();
    }

    private void Start()
    {
        Messenger.RemoveAllListener();
        Messenger<int>.AddListener(MessageTypes.GameRestart, RestartGame);
        Messenger<string, int>.AddListener(MessageTypes.GameStart, StartGame);
        Messenger<int, int>.AddListener(MessageTypes.GameOver, GameOver);
        Messenger.AddListener(MessageTypes.GameReady, ReadyGame);
        Messenger<AIAgent>.AddListener(MessageTypes.SoldierDie, onSoldierDie);
        Messenger<AIMonster>.AddListener(MessageTypes.MonsterDie, onMonsterDie);
        Messenger.AddListener(MessageTypes.PlayerDie, onPlayerDie);
        Messenger<AITower, bool>.AddListener(MessageTypes.TowerDie, onTowerDie);

        // InitGame creates the mode's lists and loads lifetime counters, which GameHUD.DoStart
        // reads. The respawn coroutine then runs for as long as this component does.
        thisGMode.InitGame();
        MonoSingleton<GameHUD>.Instance.DoStart();
        thisGMode.InitBots();
        StartCoroutine(thisGMode.doBotRespawn());
    }

    public void StartGame(string PlyName, int PlyID)
    {
        // Names shorter than two characters are ignored, so neither the mode nor the HUD starts.
        if (PlyName.Length >= 2)
        {
            thisGMode.StartGame(PlyName, PlyID);
            thisPlayer = thisGMode.thisPlayer;

            // setCameraFollow points the camera at thisPlayer, so thisPlayer has to be assigned on
            // the line before.
            setCameraFollow(true);
        
            MonoSingleton<GameHUD>.Instance.DoStartGame(PlyName, PlyID);
            Singleton<GameAnalyticsReport>.Instance.doStartReport();
        }
    }

    public void RestartGame(int PlyID)
    {
        // Reuses the name of the current player, so StartGame must already have set thisPlayer.
        string lastPlyName = thisPlayer.AiName;
        thisGMode.RestartGame(lastPlyName, PlyID);
        thisPlayer = thisGMode.thisPlayer;

        setCameraFollow(true);
        
        MonoSingleton<GameHUD>.Instance.DoRestartGame(PlyID);
        Singleton<GameAnalyticsReport>.Instance.doRestartReport(thisGMode.BegunPlayCount);
    }

    public void ReadyGame()
    {
        MonoSingleton<GameHUD>.Instance.DoReadyGame();
    }

    public void GameOver(int PlayerLevel, int KilledCount)
    {
        // Turns follow off and grayscale on before the mode ends the round.
        setCameraFollow(false);

        thisGMode.OverGame();

        MonoSingleton<GameHUD>.Instance.DoGameOver(PlayerLevel, KilledCount);

        // Shot and hit counts come from the mode's player after OverGame has run.
        int FiredCount = thisGMode.thisPlayer.ControllPawn.AllWeaponFireCount;
        int HitCount = thisGMode.thisPlayer.HitCount;
        Singleton<GameAnalyticsReport>.Instance.doReport_HitAndKilled(HitCount, FiredCount, thisGMode.KilledAgentCount);
        Singleton<GameAnalyticsReport>.Instance.doGameOverReport(thisGMode.BegunPlayCount, thisGMode.KilledAgentCount, thisGMode.TotalKilledAgentCount);
    }
    
    public void ToggleAutoAiming(bool isAiming)
    {
        if (null != thisPlayer && thisPlayer.IsAlive)
        {
            thisPlayer.SetAutoAiming(isAiming);
            // Reports and saves the player's resulting aiming state, not the requested value.
            // DoReadyGame reads the saved 1 or 0 at the next round.
            Singleton<GameAnalyticsReport>.Instance.doAimingReport(thisPlayer.IsAutoAiming ? "1" : "0");
            PlayerPrefs.SetInt("UseAutoAiming", thisPlayer.IsAutoAiming ? 1 : 0);
        }
    }

    public void ToggleRotateTowards(Vector2 inDir)
    {
        if (null != thisPlayer && thisPlayer.IsAlive)
        {
            // Stick x and y map to the world x–z ground plane, so an input of (0, 1) becomes (0,
            // 0, 1), forward along z.
            Vector3 newDir = new Vector3(inDir.x, 0.0f, inDir.y);
            thisPlayer.ControllWeaponAiming(newDir, true);
        }
    }

    public void ToggleMoveTowards(Vector2 inDir)
    {
        if (null != thisPlayer && thisPlayer.IsAlive)
        {
            Vector3 newDir = new Vector3(inDir.x, 0.0f, inDir.y);
            thisPlayer.MoveTowards(newDir);
            // The player faces the movement direction only when there is no aim target, so
            // auto-aim keeps the weapon on its target while moving.
            if (thisPlayer.IsAlive && !thisPlayer.HasAimingTarget)
            {
                ToggleRotateTowards(inDir);
            }
        }
    }

    public void ToggleMoveStop()
    {
        if (null != thisPlayer && thisPlayer.IsAlive)
        {
            thisPlayer.StopMovement();
        }
    }

    public void ToggleWeaponFire()
    {
        if (null != thisPlayer && thisPlayer.IsAlive)
        {
            thisPlayer.StartFire();
        }
    }

    public void ToggleWeaponStopFire()
    {
        if (null != thisPlayer && thisPlayer.IsAlive)
        {
            thisPlayer.StopFire();
        }
    }

    public void ToggleWeaponSwitch()
    {
        if (null != thisPlayer && thisPlayer.IsAlive)
        {
            thisPlayer.SwitchNextWeapon();
            Singleton<GameAnalyticsReport>.Instance.doWeaponSwitch();
        }
    }

    public void ToggleSkillFire()
    {
        if (null != thisPlayer && thisPlayer.IsAlive)
        {
            // Reported only when UseQSkill returns true.
            if (thisPlayer.UseQSkill())
            {
                Singleton<GameAnalyticsReport>.Instance.doUseSkillReport(thisPlayer.ControllPawn.AvatarID);
            }
        }
    }

    public void NotifyKilled(AController Killer, AController Killed, ACharacter byPawn)
    {
        if (null != Killer && null != Killed)
        {
        }
    }

    protected void onSoldierDie(AIAgent thisAgent)
    {
        thisGMode.OnSoldierDie(thisAgent);
        // The soldier is only deactivated and stays in the scene; GameMode.RestartPlayer
        // reactivates a controller before placing it.
        thisAgent.gameObject.SetActive(false);
    }

    protected void onPlayerDie()
    {
        thisGMode.OnPlayerDie();
        setCameraFollow(false);

        thisPlayer.gameObject.SetActive(false);
    }

    protected void onMonsterDie(AIMonster thisMonster)
    {
        thisGMode.OnMonsterDie(thisMonster);
        // Removed from AllControllers before despawning, so the mode's list never holds a
        // despawned monster.
        thisGMode.AllControllers.Remove(thisMonster);
        MonoSingleton<FactoryPawns>.Instance.Despawn(thisMonster.gameObject);
    }

    protected void onTowerDie(AITower thisTower, bool isPrimary)
    {
        thisGMode.OnTowerDie(thisTower, isPrimary);
        thisGMode.AllControllers.Remove(thisTower);
        MonoSingleton<FactoryPawns>.Instance.Despawn(thisTower.gameObject);
    }

    /// <summary>
    /// Follow and grayscale are opposites: an active round shows colour and follows the player,
    /// while death or game over turns the screen gray. The target is assigned even when disabling,
    /// so thisPlayer must be set if the camera has SmoothFollow2D.
    /// </summary>
    protected void setCameraFollow(bool isEnable)
    {
        SmoothFollow2D smoothFollow = Camera.main.GetComponent<SmoothFollow2D>();
        if (null != smoothFollow)
        {
            smoothFollow.enabled = isEnable;
            smoothFollow.target = thisPlayer.transform;
        }

        UnityStandardAssets.ImageEffects.Grayscale grayscale = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>();
        if (null != grayscale)
        {
            grayscale.enabled = !isEnable;
        }
    }

    /// <summary>
    /// Waits dTime seconds of scaled time, then runs the callback.
    /// </summary>
    private IEnumerator doDelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }
}
