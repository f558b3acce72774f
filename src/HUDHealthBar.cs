/*
 * A screen-space health bar that follows a targetable object and updates from its health-change
 * event. Each update shows the bar for one second and colours it by health ratio; below the low
 * ratio it also blinks for 0.6 seconds. FixedUpdate ends both timed states and, unless always-show
 * is set, hides the object again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDHealthBar : MonoBehaviour
{
	#region Fields
	
	protected Text NameText;

	protected Slider HealthSider;

	protected Image HealthFilled;
	
	protected ATargetable bindTarget;
    protected Transform bindTrans;

    private TweenAlpha HealthTweenAlpha;

    /// <summary>
    /// When set by SetAlwaysShow, the one-second hide timeout is skipped.
    /// </summary>
    private bool isAllShow                      = false;

    private bool isHealthShow                   = false;

    private bool isHealthBlink                  = false;

    /// <summary>
    /// Time.time deadline for hiding the bar; 0 when the bar is not shown.
    /// </summary>
    private float showElapsedTime;

    /// <summary>
    /// Time.time deadline for stopping the blink tween.
    /// </summary>
    private float blinkElapsedTime;

    [SerializeField]
    protected bool NeedTrans                    = true;

    protected Vector3 prevTransPos              = Vector3.one * -1000.0f;

    

    #endregion

    #region Properties

    #endregion

    #region Processor

    private void Awake()
    {
        NameText = GetComponentInChildren<Text>();
        HealthSider = GetComponentInChildren<Slider>();
        HealthTweenAlpha = HealthSider.GetComponentInChildren<TweenAlpha>();
        HealthFilled = HealthTweenAlpha.gameObject.GetComponent<Image>();
        // The alpha tween stays off until doBlinkHealth enables it.
        HealthTweenAlpha.enabled = false;
    }

    public void FixedUpdate()
    {
        if (isHealthShow)
        {
            if ((null != bindTarget) && NeedTrans)
            {
                this.transform.position = Camera.main.WorldToScreenPoint(bindTrans.position);
            }

            // The bar hides only after its deadline passes, and never while isAllShow is set.
            if (!isAllShow && (Time.time >= showElapsedTime))
            {
                isHealthShow = false;
                showElapsedTime = 0.0f;
                this.gameObject.SetActive(false);
            }

        }

        if (isHealthBlink && (Time.time >= blinkElapsedTime) )
        {
            isHealthBlink = false;
            blinkElapsedTime = 0.0f;
            HealthTweenAlpha.enabled = false;
        }
    }

    public void BindTarget(ATargetable inTarget)
    {
        // The handler is removed from the old target first, so rebinding never leaves two targets
        // updating one bar.
        Targetable oldTarget = bindTarget;
        if (null != oldTarget)
            oldTarget.OnNotify_HealthChanged -= UpdateHealth;
        bindTarget = inTarget;
        bindTrans = (null != inTarget) ? inTarget.transform : null;
        if (null != bindTarget)
        {
            // The health-bar socket, not the root transform, is the point the bar follows.
            bindTrans = bindTarget.GetSocket_HealthBar();
            bindTarget.OnNotify_HealthChanged += UpdateHealth;
            HealthSider.maxValue = bindTarget.MaxHealth;
            // The initial call passes 0 as the old health, so any target with positive health
            // shows the bar at once.
            UpdateHealth(0, bindTarget.Health);
        }
    }

    public void SetName(string inName)
    {
        if (null != NameText)
        {
            NameText.text = inName;
        }
    }

    public void SetAlwaysShow()
    {
        this.isAllShow = true;
        SetHealth(bindTarget.Health);
    }

    public void SetRedName()
    {
        if (null != NameText)
        {
            NameText.color = Color.red;
        }
    }

    public void SetHealth(float val)
    {
        HealthSider.value = val;
        doShowHealth();
    }

    public void UpdateHealth(int oldHealth, int currHealth)
    {
        // Unchanged health and health at or below 0 are ignored, so a death does not refresh the
        // bar.
        if ((oldHealth != currHealth) && (0 < currHealth))
            SetHealth(currHealth);
    }

    public void doShowHealth(bool isShow = true)
    {
        isHealthShow = isShow;
        this.gameObject.SetActive(isShow);
        // Each call restarts the one-second display window.
        showElapsedTime = isShow ? (Time.time + 1.0f) : 0.0f;
        if (isShow)
        {
            // change color.
            float ratio = HealthSider.value / HealthSider.maxValue;
            float cTime = GlobalConst.CROSSFADE_COLOR_TIME;
            // Example with maxValue 100: 25 gives 0.25, which is red and blinks; 45 is yellow; 80
            // is green.
            if (ratio < GlobalConst.HEALTH_LOW_RATE)
            {
                HealthFilled.CrossFadeColor(new Color(1f, 0f, 0f), cTime, true, false);
                doBlinkHealth();
            }
            else if (ratio < GlobalConst.HEALTH_MIDDLE_RATE)
            {
                HealthFilled.CrossFadeColor(new Color(1f, 0.92f, 0.016f), cTime, true, false);
            }
            else
            {
                HealthFilled.CrossFadeColor(new Color(0f, 1f, 0f), cTime, true, false);
            }
            if ((null != bindTarget) && NeedTrans)
            {
                this.transform.position = Camera.main.WorldToScreenPoint(bindTrans.position);
            }
        }
    }

    public void doBlinkHealth(bool isShow = true)
    {
        // The tween is enabled only when a blink is not already running. A repeat call just pushes
        // the deadline 0.6 seconds later.
        if (!isHealthBlink)
            HealthTweenAlpha.enabled = true;
        isHealthBlink = isShow;
        blinkElapsedTime = isShow ? (Time.time + 0.6f) : 0.0f;
    }

    #endregion
}
