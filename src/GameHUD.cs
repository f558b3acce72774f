/*
 * Runs the in-match heads-up display and keeps it in step with the local player. DoStart
 * subscribes to Messenger events and hides every control. DoStartGame and DoRestartGame show the
 * controls, and DoStartGame also routes joystick input to GameManager. DoReadyGame binds the
 * skill, weapon and modifier regions to the controlled player, and DoGameOver hides the HUD and
 * passes the score and round time to whichever mode panel is assigned. Coin and score text copy
 * the player's own values when kill, money or score messages arrive. A best score is kept in
 * PlayerPrefs under a key chosen by whether the Dota panel is set.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

public class GameHUD : MonoSingleton<GameHUD>
{
    public GameObject UILayer;
    /// <summary>
    /// CreateHealthBar picks from this array with an index from 0 to 5, so it needs six entries
    /// ordered by rising max health.
    /// </summary>
    public GameObject[] healthBarPrefab;
    public GameObject reloadingBarPrefab;
    public GameObject bonusBarPrefab;

    public GameObject hudMoneyRegion;
    public Text textCoin;
    public Text textScore;
    /// <summary>
    /// Mirrors the number last written to textCoin.
    /// </summary>
    private int currMoneys = 0;
    private int currScore = 0;
    /// <summary>
    /// Only SetBestScore raises this, so it never goes down during a session.
    /// </summary>
    private int bestScore = 0;

    /// <summary>
    /// Set when a round starts or restarts; DoGameOver subtracts it from the current time to give
    /// the round length.
    /// </summary>
    private DateTime lastInterval;

    public Toggle etcJoyAim;
    public ETCJoystick etcJoyMove;
    public ETCJoystick etcJoyRotation;

    public ETCButton btnModified;
    /// <summary>
    /// Remaining automatic openings of the weapon-modifier panel this round. Each one in
    /// onToggleWeaponModifier decrements it, and tapping btnModified zeroes it.
    /// </summary>
    protected int btnPopupCount;

    public UIPanel_ModeDota PanelModeDota;
    public UIPanel_ModeFreeAll PanelModeFreeAll;
    public GameObject PanelWarning;

    public HUDSkillRegion   hudSkillRegion;
    public HUDWeaponRegion  hudWeaponRegion;
    public HUDWeaponModifier hudWeaponModifier;

    /// <summary>
    /// GameManager.Start calls this after GameMode.InitGame, which is why
    /// thisGMode.TotalBegunPlayCount is already loaded when the FreeAll panel reads it below.
    /// </summary>
    public void DoStart()
    {
        Messenger<AIMonster>.AddListener(MessageTypes.MonsterDie, onAgentDie);
        Messenger<AIAgent>.AddListener(MessageTypes.SoldierDie, onAgentDie);
        Messenger.AddListener(MessageTypes.PlayerDie, onPlayerDie);
        Messenger<bool>.AddListener(MessageTypes.PlayerLowBlood, onLowBloodWarning);
        // onLowBloodWarning has an empty body, so this second listener on the same message is what
        // actually shows and hides the warning panel.
        Messenger<bool>.AddListener(MessageTypes.PlayerLowBlood, (bool isLow) => PanelWarning.SetActive(isLow));
        Messenger.AddListener(MessageTypes.PlayerUpdateMoney, onPlayerUpdateMoney);
        Messenger.AddListener(MessageTypes.PlayerUpdateScore, onPlayerUpdateScore);

        btnModified.onUp.AddListener(
            () => {
                Singleton<GameAnalyticsReport>.Instance.doUseWeaponModifierReport();
                doToggleWeaponModifier();
            }
        );
        // Stays hidden until doShowHUD(true) or an automatic modifier popup activates it.
        btnModified.gameObject.SetActive(false);

        btnPopupCount = GlobalConst.MODIFIER_POPUP_NUMS;
        
        if (null != PanelModeDota)
        {
            PanelModeDota.StartMain();
        }
        if (null != PanelModeFreeAll)
        {
            PanelModeFreeAll.StartMain(MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount);
        }
        PanelWarning.SetActive(false);

        etcJoyAim.gameObject.SetActive(false);
        etcJoyMove.gameObject.SetActive(false);
        etcJoyRotation.gameObject.SetActive(false);

        hudMoneyRegion.gameObject.SetActive(false);

        hudSkillRegion.gameObject.SetActive(false);
        hudWeaponRegion.gameObject.SetActive(false);
        hudWeaponModifier.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides features from players with little lifetime history, using the counters GameMode loaded
    /// from DataTable.
    /// </summary>
    protected void doNewComer()
    {
        // Until more than one agent has been killed across all sessions, the modifier button and
        // panel stay hidden even though doShowHUD just showed them.
        if (1 >= MonoSingleton<GameManager>.Instance.thisGMode.TotalKilledAgentCount)
        {
            btnModified.gameObject.SetActive(false);
            hudWeaponModifier.gameObject.SetActive(false);
        }

        int PlyBegunCount = MonoSingleton<GameManager>.Instance.thisGMode.TotalBegunPlayCount;
        // On the first two plays the aim toggle is hidden. On the third play it pulses instead.
        if (2 >= PlyBegunCount)
        {
            etcJoyAim.gameObject.SetActive(false);
        }
        else if (3 == PlyBegunCount)
        {
            // Scales to 1.2 over 0.3 s and ping-pongs back. After 1.5 s the tween is disabled and
            // the scale reset to one, so the pulse cannot leave the toggle enlarged.
            TweenScale aimPulse = TweenScale.Begin(etcJoyAim.gameObject, 0.3f, Vector3.one * 1.2f);
            aimPulse.style = UITweener.Style.PingPong;
            StartCoroutine(doDelayAction(1.5f,
                () => { 
                    aimPulse.enabled = false;
                    etcJoyAim.transform.localScale = Vector3.one;
                }
            ));
        }
    }

    /// <summary>
    /// Every input and display widget follows the same flag. Callers that want the modifier panel
    /// closed deactivate it again afterwards.
    /// </summary>
    protected void doShowHUD(bool isShow)
    {
        etcJoyAim.gameObject.SetActive(isShow);
        etcJoyMove.gameObject.SetActive(isShow);
        etcJoyRotation.gameObject.SetActive(isShow);

        textCoin.gameObject.SetActive(isShow);
        textScore.gameObject.SetActive(isShow);

        hudMoneyRegion.SetActive(isShow);

        hudSkillRegion.gameObject.SetActive(isShow);
        hudWeaponRegion.gameObject.SetActive(isShow);
        hudWeaponModifier.gameObject.SetActive(isShow);
        btnModified.gameObject.SetActive(isShow);
    }

    public void DoStartGame(string PlyName, int PlyType)
    {
        // Names shorter than two characters leave the HUD untouched, matching the check in
        // GameManager.StartGame.
        if (PlyName.Length >= 2)
        {
            PanelWarning.SetActive(false);
            btnPopupCount = GlobalConst.MODIFIER_POPUP_NUMS;
            
            doShowHUD(true);

            doNewComer();
            
            // Keeps the modifier panel closed at round start even when doNewComer left it visible.
            hudWeaponModifier.gameObject.SetActive(false);

            // These input listeners are added only here and not in DoRestartGame. Joystick events
            // go through GameManager's Toggle methods, which ignore them while the player is
            // missing or dead.
            etcJoyAim.onValueChanged.AddListener(
                (bool isOn) => {
                    MonoSingleton<GameManager>.Instance.ToggleAutoAiming(isOn);
                }
            );
            etcJoyMove.onMove.AddListener(
                (Vector2 InDir) => {
                    MonoSingleton<GameManager>.Instance.ToggleMoveTowards(InDir);
                }
            );
            etcJoyMove.onMoveEnd.AddListener(
                () => {
                    MonoSingleton<GameManager>.Instance.ToggleMoveStop();
                }
            );
            etcJoyRotation.onMove.AddListener(
                (Vector2 InDir) =>  {
                    MonoSingleton<GameManager>.Instance.ToggleRotateTowards(InDir);
                }
            );
            etcJoyRotation.onTouchStart.AddListener(
                    () => {
                    MonoSingleton<GameManager>.Instance.ToggleWeaponFire();
                }
            );
            etcJoyRotation.onTouchUp.AddListener(
                    () => {
                    MonoSingleton<GameManager>.Instance.ToggleWeaponStopFire();
                }
            );

            lastInterval = DateTime.Now;
            // The stored value only reaches the bestScore field through SetBestScore, which ignores
            // it unless it beats the field.
            int savedBestScore = 0;
            if (null != PanelModeDota)
            {
                // A missing key yields 0, which SetBestScore never stores because it is not above
                // the initial bestScore.
                savedBestScore = PlayerPrefs.HasKey("BestScore_Dota") ? PlayerPrefs.GetInt("BestScore_Dota") : 0;
            }
            else
            {
                savedBestScore = PlayerPrefs.HasKey("BestScore_FreeAll") ? PlayerPrefs.GetInt("BestScore_FreeAll") : 0;
            }
            SetBestScore(savedBestScore);
        }
    }

    /// <summary>
    /// When both panels are assigned, only the Dota panel is started.
    /// </summary>
    public void DoMatchGame()
    {
        if (null != PanelModeDota)
        {
            PanelModeDota.StartMatch();
        }
        else if (null != PanelModeFreeAll)
        {
            PanelModeFreeAll.StartMatch();
        }
    }

    /// <summary>
    /// Reads GameManager.thisPlayer, so StartGame or RestartGame must have set it first.
    /// </summary>
    public void DoReadyGame()
    {
        AIPlayer CtlPly = MonoSingleton<GameManager>.Instance.thisPlayer;

        SetCurrentScore(CtlPly.CurrentScore);
        SetCurrentMoneys(CtlPly.CurrentMoneys);

        hudSkillRegion.BindPlayer(CtlPly);
        hudWeaponRegion.BindPlayer(CtlPly);
        hudWeaponModifier.BindPlayer(CtlPly);

        // Without a saved value the default 1 turns auto-aim on. GameManager.ToggleAutoAiming
        // writes 1 or 0 back whenever the toggle changes.
        int savedAutoAiming = PlayerPrefs.GetInt("UseAutoAiming", 1);
        bool useAutoAiming = 0 < savedAutoAiming;
        CtlPly.SetAutoAiming(useAutoAiming);
        etcJoyAim.isOn = useAutoAiming;

        // A player who starts with money gets the modifier check 0.5 s later, as if a money update
        // had arrived.
        if (CtlPly.CurrentMoneys > 0)
        {
            StartCoroutine(doDelayAction(0.5f,
                () => {
                    onToggleWeaponModifier();
                }
            ));
        }
    }
        
    /// <summary>
    /// The popup count is zeroed and only restored for FreeAll. A Dota restart therefore gets no
    /// automatic popups, and onToggleWeaponModifier pulses the button instead.
    /// </summary>
    public void DoRestartGame(int PlyType)
    {
        btnPopupCount = 0;
        doShowHUD(true);
        doNewComer();

        hudWeaponModifier.gameObject.SetActive(false);
        if (null != PanelModeFreeAll)
        {
            btnPopupCount = GlobalConst.MODIFIER_POPUP_NUMS;
        }

        SetCurrentScore(0);
        SetCurrentMoneys(0);

        lastInterval = DateTime.Now;
    }

    public void DoGameOver(int PlayerLevel, int KilledCount)
    {
        // Must be computed before SetBestScore, because afterwards bestScore would equal
        // currScore. With best 120 and score 150, isRecord is true and 150 is saved. With score
        // 100, it is false and 120 stays.
        bool isRecord = (currScore > bestScore);
        SetBestScore(currScore);

        PanelWarning.SetActive(false);

        doShowHUD(false);

        if (null != PanelModeDota)
        {
            PanelModeDota.StartOver(isRecord, currScore, bestScore, KilledCount, DateTime.Now - lastInterval);
        }
        else if (null != PanelModeFreeAll)
        {
            PanelModeFreeAll.StartOver(isRecord, currScore, bestScore, KilledCount, DateTime.Now - lastInterval);
        }
    }

    /// <summary>
    /// Max health picks the prefab. Integer division by 50 gives 100–149 → 0, 150–199 → 1, 200–249
    /// → 2 and 250 → 3. Then 251–350 → 4, and anything higher → 5.
    /// </summary>
    public HUDHealthBar CreateHealthBar(int MaxHealth)
    {
        int barIndex = 0;
        if (MaxHealth <= 250)
        {
            barIndex = MaxHealth / 50 - 2;
        }
        else
        {
            if (MaxHealth <= 350)
            {
                barIndex = 4;
            }
            else
            {
                barIndex = 5;
            }
        }
        GameObject barObject = Instantiate(healthBarPrefab[barIndex], Vector3.zero, Quaternion.identity);
        HUDHealthBar healthBar = barObject.GetComponent<HUDHealthBar>();
        // worldPositionStays is false, so the bar keeps the prefab's local layout under UILayer
        // instead of keeping a world position.
        healthBar.transform.SetParent(UILayer.transform, false);
        return healthBar;
    }

    public HUDReloadingBar CreateReloadingBar()
    {
        GameObject barObject = Instantiate(reloadingBarPrefab, Vector3.zero, Quaternion.identity);
        HUDReloadingBar reloadingBar = barObject.GetComponent<HUDReloadingBar>();
        reloadingBar.transform.SetParent(UILayer.transform, false);
        return reloadingBar;
    }

    public HUDBonusBar CreateBonusBar()
    {
        GameObject barObject = Instantiate(bonusBarPrefab, Vector3.zero, Quaternion.identity);
        HUDBonusBar bonusBar = barObject.GetComponent<HUDBonusBar>();
        bonusBar.transform.SetParent(UILayer.transform, false);
        return bonusBar;
    }

    public void SetCurrentMoneys(int Moneys)
    {
        currMoneys = Moneys;
        // Concatenating onto string.Empty turns the int into text, so 35 shows as "35 $".
        textCoin.text = string.Empty + currMoneys + " $";
    }

    public void SetCurrentScore(int Score)
    {
        currScore = Score;
        textScore.text = string.Empty + currScore;
    }

    /// <summary>
    /// Only a strictly higher score is kept and written to the current mode's PlayerPrefs key.
    /// Equal or lower scores change nothing.
    /// </summary>
    public void SetBestScore(int Score)
    {
        if (bestScore < Score)
        {
            bestScore = Score;
            if (null != PanelModeDota)
            {
                PlayerPrefs.SetInt("BestScore_Dota", bestScore);
            }
            else
            {
                PlayerPrefs.SetInt("BestScore_FreeAll", bestScore);
            }
        }
    }

    /// <summary>
    /// Registered for both monster and soldier deaths. The HUD refreshes only when the local player
    /// made the kill, and it copies the player's totals rather than adding a reward itself.
    /// </summary>
    private void onAgentDie(AIAgent thisAgent)
    {
        if (null != thisAgent && null != thisAgent.LastKiller)
        {
            if (MonoSingleton<GameManager>.Instance.thisPlayer == thisAgent.LastKiller)
            {
                SetCurrentMoneys(MonoSingleton<GameManager>.Instance.thisPlayer.CurrentMoneys);
                SetCurrentScore(MonoSingleton<GameManager>.Instance.thisPlayer.CurrentScore);
            }
        }
    }

    private void onPlayerDie()
    {
        PanelWarning.SetActive(false);

        hudSkillRegion.UnbindPlayer();
        hudWeaponRegion.UnbindPlayer();
        hudWeaponModifier.UnbindPlayer();
        // Closes the modifier panel after unbinding and stops any button pulse, so nothing from
        // the dead player stays visible.
        hudWeaponModifier.setShowOrNO(false);

        closeBtnModifierEffect();

        doShowHUD(false);
    }

    private void onPlayerUpdateScore()
    {
        SetCurrentScore(MonoSingleton<GameManager>.Instance.thisPlayer.CurrentScore);
    }

    /// <summary>
    /// Runs after every money update. If checkAndShow fails, an open panel is closed. If it passes
    /// and popups remain, the button is shown, one popup is used and the panel opens. With none
    /// left and the panel closed, the button pulses through its alpha and scale tweens. An already
    /// open panel is refreshed instead. For example, with a count of 2, the first two passing
    /// updates open the panel and the third pulses the button.
    /// </summary>
    private void onToggleWeaponModifier()
    {
        if (hudWeaponModifier.checkAndShow())
        {
            if (0 < btnPopupCount)
            {
                if (!btnModified.gameObject.activeInHierarchy)
                {
                    btnModified.gameObject.SetActive(true);
                }
                btnPopupCount--;
                closeBtnModifierEffect();
                hudWeaponModifier.setShowOrNO(true);
            }
            else if (!hudWeaponModifier.gameObject.activeInHierarchy)
            {
                btnModified.GetComponent<TweenAlpha>().enabled = true;
                btnModified.GetComponent<TweenScale>().enabled = true;
            }
            else
            {
                hudWeaponModifier.ToggleRefresh();
            }
        }
        else
        {
            if (hudWeaponModifier.gameObject.activeInHierarchy)
            {
                hudWeaponModifier.setShowOrNO(false);
                closeBtnModifierEffect();
            }
        }
    }

    private void onPlayerUpdateMoney()
    {
        SetCurrentMoneys(MonoSingleton<GameManager>.Instance.thisPlayer.CurrentMoneys);
        onToggleWeaponModifier();
    }

    /// <summary>
    /// Restores alpha 1 and unit scale before disabling both tweens, so the button does not freeze
    /// mid-pulse.
    /// </summary>
    private void closeBtnModifierEffect()
    {
        btnModified.GetComponent<TweenAlpha>().value = 1.0f;
        btnModified.GetComponent<TweenAlpha>().enabled = false;
        btnModified.GetComponent<TweenScale>().value = Vector3.one;
        btnModified.GetComponent<TweenScale>().enabled = false;
    }

    /// <summary>
    /// A manual tap ends the automatic popups for the rest of the round and flips the panel's
    /// visibility.
    /// </summary>
    private void doToggleWeaponModifier()
    {
        btnPopupCount = 0;
        closeBtnModifierEffect();

        if (hudWeaponModifier.gameObject.activeInHierarchy)
        {
            hudWeaponModifier.setShowOrNO(false);
        }
        else
        {
            hudWeaponModifier.setShowOrNO(true);
        }
    }

    private void onLowBloodWarning(bool show)
    {
    }
            
    /// <summary>
    /// Waits in scaled game time, so a paused time scale delays the callback too.
    /// </summary>
    private IEnumerator doDelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }
}
