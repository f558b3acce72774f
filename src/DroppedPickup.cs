/*
 * Runs the life cycle of a pickup that is either placed in the map or dropped during play. A map
 * pickup hides, waits a random respawn time and shows itself; once taken, it hides and waits
 * again. A dropped pickup shows at once and joins the game mode's AllDroppedPickups list. It
 * leaves that list and is despawned to the pool when taken or when TimeOut seconds pass.
 * IsDropped, set before Start, chooses the path, and the virtual doGiveTo, getValue and
 * SetPickupHidden let subclasses change the effect, the value and what is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DroppedPickup : MonoEnhance
{
    public enum EDP_TYPE
    {
        AMMUNITION = 0,
        HEALTH = 1,
        WEAPON = 2,
        COINS = 3,
    }

    /// <summary>
    /// Time.time at which a dropped pickup expires; doWaitActive sets it to now plus TimeOut and
    /// FixedUpdate checks it.
    /// </summary>
    private float elapsedTime = 0f;
    /// <summary>
    /// Left null here; a subclass may assign it before base Awake so that renderer is used instead
    /// of the first SpriteRenderer found in the children.
    /// </summary>
    protected SpriteRenderer BodySpr = null;
    protected Collider BodyCollider = null;
    protected TweenAlpha[] BodyTAlpha = null;
    protected TweenScale[] BodyTScale = null;
    protected TweenRotation[] BodyTRot = null;
    [SerializeField]
    protected int Value = 0;
    [SerializeField]
    private float TimeOut = 1f;
    public DroppedPickup.EDP_TYPE DPType = DroppedPickup.EDP_TYPE.HEALTH;
    [Range(1f, 50f)]
    public float BaseRespawnTime = 1f;
    [Range(5f, 100f)]
    public float MaxRespawnTime = 5f;
    protected float RespawnTime = 1f;
    public string DPClass;
    public AudioClip PickupSound = null;
    protected bool bHidden = false;
    [HideInInspector]
    public bool IsDropped = false;
    public bool HasHidden { get { return bHidden; } }
    // Use this for initialization
    public virtual void Awake()
    {
        if (null == BodySpr)
        {
            BodySpr = GetComponentInChildren<SpriteRenderer>();
        }
        BodyCollider = GetComponent<Collider>();
        BodyTAlpha = GetComponentsInChildren<TweenAlpha>();
        BodyTScale = GetComponentsInChildren<TweenScale>();
        BodyTRot = GetComponentsInChildren<TweenRotation>();
    }

    public virtual void Start()
    {
        if (IsDropped)
        {
            doWaitActive();
        }
        else
        {
            doWaitRespawn();
        }
    }

    public void FixedUpdate()
    {
        if (IsDropped && elapsedTime <= Time.time)
        {
            doWaitOver();
        }
    }

    public void SetPickupSpr(Sprite InSpr)
    {
        if (null != BodySpr)
        {
            BodySpr.sprite = InSpr;
        }
    }

    public virtual void SetPickupHidden(bool isHide)
    {
        bHidden = isHide;
        if (null != BodySpr)
        {
            BodySpr.enabled = !isHide;
        }
        BodyCollider.enabled = !isHide;
        foreach (var tTween in BodyTAlpha) { tTween.enabled = !isHide; }
        foreach (var tTween in BodyTScale) { tTween.enabled = !isHide; }
        foreach (var tTween in BodyTRot) { tTween.enabled = !isHide; }
    }

    protected virtual int getValue()
    {
        return Value;
    }

    /// <summary>
    /// Only a living pawn can take the pickup, and only when doGiveTo reports the item was applied.
    /// In the base class an AMMUNITION or COINS pickup returns false there, so it stays where it
    /// is. The amount given is Value, which doWaitActive refreshes from getValue.
    /// </summary>
    public void GiveTo(ACharacter thisPawn)
    {
        if (null != thisPawn && thisPawn.IsAlive)
        {
            if(doGiveTo(thisPawn, Value))
            {
                if(IsDropped)
                {
                    doWaitOver();
                }
                else
                {
                    doWaitRespawn();
                }
            }
        }
    }
    protected virtual bool doGiveTo(ACharacter thisPawn, int Value)
    {
        if (DPType == EDP_TYPE.HEALTH)
        {
            thisPawn.ChangeHealth(Value);
            return true;
        }
        else if (DPType == EDP_TYPE.WEAPON)
        {
            FactoryWeapons.Instance.GiveOrSpawnWeapon(thisPawn, Value);
            return true;
        }
        return false;
    }
    protected virtual void doWaitOver()
    {
        StopAllCoroutines();
        SetPickupHidden(true);
        GameManager.Instance.thisGMode.AllDroppedPickups.Remove(this);
        FactoryDroppedPickup.Instance.DropDestroy(this.gameObject);
    }

    protected virtual void doWaitRespawn()
    {
        SetPickupHidden(true);
        // Random.Range over floats, so with the defaults 1 and 5 the wait falls between 1 and 5
        // seconds; at zero or less no coroutine starts and the pickup stays hidden.
        RespawnTime = UnityEngine.Random.Range(BaseRespawnTime, MaxRespawnTime);
        if (RespawnTime > 0.0f) StartCoroutine(doDelayAction(RespawnTime,
            () => {  doWaitActive(); }
            ));
    }
    protected virtual void doWaitActive()
    {
        // Cancels a pending respawn delay so the pickup cannot activate a second time from it.
        StopAllCoroutines();
        SetPickupHidden(false);
        Value = getValue();
        if (IsDropped)
        {
            elapsedTime = Time.time + TimeOut;
            // Listed once, though a subclass may list itself on creation or activate again.
            if (!GameManager.Instance.thisGMode.AllDroppedPickups.Contains(this)) GameManager.Instance.thisGMode.AllDroppedPickups.Add(this);
        }
    }
}
