/*
 * Runs a weapon attached to an instigator. It finds the sibling WeaponComponent instances, links
 * each one to itself, and drives firing and reloading through three coroutines that coordinate
 * only through eState and isPendingFire. InitializeComponent must run before anything that touches
 * FireComponent or AmmunitionComponent, because both are fetched there. Activate starts the
 * coroutines. StartFire and StopFire only flip the pending flag; doWeaponActive turns that flag
 * into the Firing or Reloading state, and doWeaponFiring and doWeaponReloading each wait for their
 * state and then hand back to Active. TryPutdown notifies the components and stops all coroutines.
 */
using UnityEngine;
using UnityEngine.Events;
using System; // Func<>
using System.Collections;
using System.Collections.Generic;

public abstract class Weapon : MonoEnhance
{
    //
    // required component and conroll interface delegate
    //
    public enum EWEAPON_STATE
    {
        /// <summary>
        /// PuttingDown is the value before the first Activate. TryPutdown stops the coroutines
        /// without changing eState, so after a put-down eState keeps its last value until Activate
        /// sets Active.
        /// </summary>
        PuttingDown = 0,
        Active,
        Firing,
        Reloading
    };

	/// <summary>
	/// Signature shared by the four ammo callbacks: the ammunition component passes itself and an
	/// amount whose meaning depends on the callback. These are plain delegate fields, so assigning
	/// with = replaces any earlier handler.
	/// </summary>
	public delegate void ENotify_Ammo (WeaponAmmunitionComponent ammoComponent,float amount);
    /// <summary>
    /// Raised by doWeaponReloading when a reload starts, with the reload time in seconds as the
    /// amount.
    /// </summary>
    public ENotify_Ammo OnNotify_AmmoReload;
    /// <summary>
    /// Raised on every ammo change with the signed change, for example -1 per consumed round and 0
    /// after a reload.
    /// </summary>
    public ENotify_Ammo OnNotify_AmmoUpdated;
    /// <summary>
    /// Raised after a consume when magazine plus spare ammo is at or below NeedCriticalAmmoCount,
    /// with that total as the amount.
    /// </summary>
    public ENotify_Ammo OnNotify_AmmoCritical;
    /// <summary>
    /// Raised after a consume when the rounds left in the magazine are at or below
    /// NeedReloadNotifyThreshold, but never for infinite spare ammo.
    /// </summary>
    public ENotify_Ammo OnNotify_AmmoThreshold;
    public delegate void ENotify_Fire (Weapon thisWeapon);
	/// <summary>
	/// Raised once per FireAmmunition call, so the modifier's extra multi-tap shots do not raise
	/// it.
	/// </summary>
	public event ENotify_Fire OnNotify_Fired;
	/// <summary>
	/// Raised when doWeaponFiring leaves its firing loop, either because fire was released or
	/// because the magazine can no longer cover FireAmmoConsume.
	/// </summary>
	public event ENotify_Fire OnNotify_FireFinished;

    public List<SpriteRenderer> BodyComponent;
    /// <summary>
    /// Layer mask for the sphere casts in CanAttack and in the fire component's hit traces.
    /// </summary>
    public LayerMask TRACE_BULLET;
    public Sprite WeaponIcon;
    public string WeaponClass;
    public Sprite WeaponAmmoIcon;
    public string WeaponAmmoClass;
    [Range(0, 1)] public float WeaponWeight;
    public int WeaponRating;

    /// <summary>
    /// Only CanAttack reads this flag; the fire component's own traces drop instigator hits
    /// regardless of it.
    /// </summary>
    public bool IgnoreInstigatorCollisoin = true;
    public bool AimPredict = false;
    public bool AimAdjust = true;
    public bool HasAimLimitAngle;
    /// <summary>
    /// Clamp range in degrees for the local z angle in AdjustAiming, applied only when
    /// HasAimLimitAngle is set.
    /// </summary>
    public float AimMinAngle = 40.0f;
    public float AimMaxAngle = 140.0f;

    public AudioClip FireSound;
    public AudioClip ReloadSound;


    //
    // connected componenets
    //
	[HideInInspector] public WeaponAmmunitionComponent AmmunitionComponent;
	/// <summary>
	/// These three fields and allWeaponComps stay null until InitializeComponent runs.
	/// </summary>
	[HideInInspector] public WeaponFireComponent FireComponent;
	[HideInInspector]   public WeaponModifierComponent ModifierComponent;
    protected WeaponComponent[] allWeaponComps;


    /// <summary>
    /// Null whenever the weapon has no instigator, which also means no fire or reload sound plays.
    /// </summary>
    public AController Controller
    {
        get
        {
            if (null != Instigator)
            {
                return Instigator.Controller;
            }
            return null;
        }
    }
    /// <summary>
    /// Set by PossessedBy and cleared by UnPossessed.
    /// </summary>
    public ATargetable Instigator { get; private set; }

    //
	// internal states
	//
  
	[HideInInspector] public int WeaponID = -1;
	/// <summary>
	/// Shared by the three coroutines; each one waits until eState holds its own state and writes
	/// Active when it is done.
	/// </summary>
	protected EWEAPON_STATE eState = EWEAPON_STATE.PuttingDown;
	/// <summary>
	/// Set by StartFire and cleared by StopFire and TryPutdown; doWeaponActive and doWeaponFiring
	/// both poll it.
	/// </summary>
	protected bool isPendingFire = false;

    //
    // called on signle active
    //
    public bool IsPuttingDown
    {
        get { return (eState == EWEAPON_STATE.PuttingDown); }
    }
    public bool IsActive
    {
        get { return eState == EWEAPON_STATE.Active; }
    }
    public bool IsReloading
    {
        get { return eState == EWEAPON_STATE.Reloading; }
    }

    //
    // called from component
    //
    public void PossessedBy( ATargetable thisInstigator, bool IsBack = false)
    {
        // Falls back to the weapon's own parent (a tower's turret) when the instigator is not an
        // ACharacter.
        Transform attachTrans = transform.parent;
        ACharacter thisChar = thisInstigator as ACharacter;
        if (null != thisChar)
        {
            // An ACharacter instigator supplies a front or back socket; IsBack matters only for
            // characters.
            attachTrans = thisChar.GetSocket_Weapon();
            if( IsBack )
            {
                attachTrans = thisChar.GetSocket_BackWeapon();
            }
        }
        Instigator = thisInstigator;
        // Parenting with worldPositionStays false and then zeroing the local pose snaps the weapon
        // exactly onto the socket.
        transform.SetParent(attachTrans, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
	}

    public void UnPossessed()
    {
        // SetParent with one argument keeps the world pose, so the weapon stays where it was once
        // detached.
        transform.SetParent(null);
        Instigator = null;
    }

    //
    // external call
    //
    public void InitializeComponent()
    {
        postInitializeComponent();
    }
    public void ResetComponent()
    {
        postResetComponent();
    }
    public void Activate()
    {
        // The object is enabled first because Unity cannot start coroutines on an inactive game
        // object.
        gameObject.SetActive(true);
        // The state and the put-down flag are reset before the coroutines start, so their first
        // checks see an active weapon.
        eState = EWEAPON_STATE.Active;
        isWeaponPutDown = false;
        postActivate();
        
        StartCoroutine(doWeaponActive());
        StartCoroutine(doWeaponFiring());
        StartCoroutine(doWeaponReloading());
    }
	public bool TryPutdown()
    {
        // Components are notified before deactivation; the fire component uses this call to stop
        // its own coroutines.
        postPutdown();
        gameObject.SetActive(false);
        isWeaponPutDown = true;
        // Clearing the pending flag means a later Activate will not resume firing until StartFire
        // is called again.
        isPendingFire = false;
        StopAllCoroutines();
		// Always succeeds.
		return true;
	}

    //
    // inherite class interface
    //
    protected void postInitializeComponent()
    {
		//
		// get / find componenet
		//
   
		FireComponent = GetComponent<WeaponFireComponent>();
		ModifierComponent = GetComponent<WeaponModifierComponent>();
		AmmunitionComponent = GetComponent<WeaponAmmunitionComponent>();
        allWeaponComps = GetComponents<WeaponComponent>();
        foreach (var currComp in allWeaponComps)
        {
            currComp.AttachTo(this);
            currComp.InitializeComponent();
        }
    }
    protected void postResetComponent()
    {
        // This null check makes reset, activate and put-down notifications do nothing before
        // InitializeComponent has collected the components.
        if( null != allWeaponComps )
        {
            foreach (var currComp in allWeaponComps)
            {
                currComp.ResetComponent();
            }
        }
    }
    protected void postActivate()
    {
        if (null != allWeaponComps)
        {
            foreach (var currComp in allWeaponComps)
            {
                currComp.NotifyActivate();
            }
        }
    }
    protected void postPutdown()
    {
        if (null != allWeaponComps)
        {
            foreach (var currComp in allWeaponComps)
            {
                currComp.NotifyPutdown();
            }
        }
    }
    public Vector3 GetAimEndTrace(int idx, Vector3 StartFireLoc, float FireRange)
    {
        // The fire component wraps the index, so any non-negative value maps onto an existing
        // muzzle.
        return FireComponent.GetAimEndTrace(idx, StartFireLoc, FireRange);
    }
    public Vector3 GetAimStartTrace(int idx)
    {
        return FireComponent.GetAimStartTrace(idx);
    }
    public void ResetAiming()
    {
        // Only the z angle is cleared; the x and y angles of the local rotation are kept.
        Vector3 currLocalRot = transform.localRotation.eulerAngles;
        currLocalRot.z = 0;
        transform.localRotation = Quaternion.Euler(currLocalRot);
    }
    public void AdjustAiming(float AimAngle)
    {
        // With AimAdjust off, the z angle becomes 0, the same as ResetAiming. With limits and the
        // default bounds, 170 is clamped to 140 and 10 is clamped to 40.
        float adjAngle = 0;
        if (AimAdjust)
        {
            adjAngle = AimAngle;
            if (HasAimLimitAngle)
            {
                adjAngle = Mathf.Min(adjAngle, AimMaxAngle);
                adjAngle = Mathf.Max(adjAngle, AimMinAngle);
            }
        }
        Vector3 currLocalRot = transform.localRotation.eulerAngles;
        currLocalRot.z = adjAngle;
        transform.localRotation = Quaternion.Euler(currLocalRot);
    }
    /// <summary>
    /// Reports whether a shot toward Other would reach it. A sphere of half MaxFireCaliber is swept
    /// FireRange along the aim, and the answer comes from the first hit in the returned array whose
    /// Targetable is a projectile target. World geometry at that hit blocks the shot. Hits without
    /// a Targetable are skipped, as is the instigator when IgnoreInstigatorCollisoin is set. A null
    /// Other or no qualifying hit returns false.
    /// </summary>
    public bool CanAttack(Targetable Other, Vector3 AdjAimPos, Vector3 AdjAimDir)
    {
        if (null != Other)
        {
            LayerMask TRACE_PROJECTILE = TRACE_BULLET;
            // A zero AdjAimPos means use muzzle 0's position; a zero-length AdjAimDir means use
            // muzzle 0's direction without random spread.
            Vector3 TraceStart = (Vector3.zero == AdjAimPos ? FireComponent.GetAimStartTrace(0) : AdjAimPos);
            Vector3 AimDir = (0 >= AdjAimDir.sqrMagnitude ? FireComponent.GetAimRotate(0, false) : AdjAimDir);
            float SphereLen = FireComponent.MaxFireCaliber * 0.5f;
            float TraceLen = FireRange;
            RaycastHit[] HitResults = Physics.SphereCastAll(TraceStart, SphereLen, AimDir.normalized, TraceLen, TRACE_PROJECTILE);
            foreach (RaycastHit thisHit in HitResults)
            {
                if (null == thisHit.collider) continue;
                Targetable thisTarget = thisHit.collider.GetComponent<Targetable>();
                if (thisTarget == Instigator && IgnoreInstigatorCollisoin) continue;
                if (null != thisTarget)
                {
                    if (thisTarget.IsProjectileTarget)
                    {
                        if (thisTarget.IsWorldGeometry) return false;
                        return (Other == thisTarget);
                    }
                }
            }
        }

        return false;
    }

    //
    // firing interface 
    //
    public bool IsFiring
    {
        get { return (EWEAPON_STATE.Firing == eState); }
    }
    public float FireInterval
    {
        // These properties read through FireComponent, so InitializeComponent must have run first.
        get { return FireComponent.MaxFireInterval; }
    }
    public float FireRange
    {
        get { return FireComponent.MaxFireRange; }
    }
    public int FireAmmoConsume
    {
        get { return FireComponent.FireAmmoConsume; }
    }

    /// <summary>
    /// Firing starts on doWeaponActive's next poll, up to about 0.04 seconds later, not here.
    /// </summary>
    public virtual void StartFire()
    {
        isPendingFire = true;
		FireComponent.MuzzleCount = 0;
	}

    public virtual void StopFire()
    {
        isPendingFire = false;
		FireComponent.MuzzleCount = 0;
	}

	/// <summary>
	/// Fires without consuming ammo, which is how the modifier's extra taps are fired. For pellet
	/// fire the instigator's fire count rises by pellets times muzzles, so 6 pellet offsets and 2
	/// muzzles add 12; otherwise it rises by one.
	/// </summary>
	protected void doFireAmmunition()
	{
        FireComponent.FireAmmunition();
		if (null != Instigator)
		{
			if (FireComponent.IsPelletFire)
			{
				Instigator.AllWeaponFireCount += FireComponent.PelletOffset.Count * FireComponent.MuzzleTrans.Length;
			}
			else
			{
				Instigator.AllWeaponFireCount++;
			}
		}
	}

    public void FireAmmunition()
    {
        // Ammo is consumed before the shot, so threshold and critical callbacks fire ahead of
        // OnNotify_Fired.
        ConsumeAmmo(FireAmmoConsume);
        doFireAmmunition();
        if( null != FireSound )
        {
            // A locally controlled instigator hears the shot at full volume and others at half;
            // with no controller there is no sound.
            if( null != Controller && Controller.IsLocalControll )
            {
                Controller.PlayOneAudio(FireSound, 1.0f);
            }
            else if (null != Controller)
            {
                Controller.PlayOneAudio(FireSound, 0.5f);
            }
        }
        if (null != OnNotify_Fired)
		{
            OnNotify_Fired(this);
		}
    }

    //
    // deactivate internal state
    //
    protected bool isWeaponPutDown = false;
    protected IEnumerator doWeaponPuttingDown()
    {
        yield return new WaitForSeconds(0.1f);
    }
    /// <summary>
    /// Polls every 0.04 seconds once the state is Active. With fire pending, a magazine that covers
    /// FireAmmoConsume starts firing. Otherwise spare ammo starts a reload, and failing that a
    /// character instigator stops firing and switches weapons. Other instigators just keep polling.
    /// </summary>
    protected IEnumerator doWeaponActive()
    {
        while (false == isWeaponPutDown)
        {
            yield return new WaitForSeconds(0.04f);
            yield return new WaitUntil(()=>{ return eState == EWEAPON_STATE.Active; });
            if (isPendingFire)
            {

                int Amount = FireAmmoConsume;
                if (HasEnoughAmmo(Amount))
                {
                    eState = EWEAPON_STATE.Firing;
                }
                else if (HasSpareAmmo(Amount))
                {
                    ReloadAmmo();
                }
                else if( null != Instigator && null != (Instigator as ACharacter) )
                {
                    ACharacter thisChar = (Instigator as ACharacter);
                    thisChar.StopFire();
                    thisChar.SwitchToBestWeapon(true);
                }
            }
        }
        eState = EWEAPON_STATE.PuttingDown;
    }

    /// <summary>
    /// Each pass waits for Firing, then repeats bursts while the magazine covers FireAmmoConsume
    /// and fire is pending. A burst is max(1, FireMultipleCount) shots spaced by FireMultipleTime,
    /// with modifier taps after each shot. isPendingFire is not checked inside a burst, so a burst
    /// completes while ammo lasts. Example: count 3, FireMultipleTime 0.1 and FireInterval 1.0 give
    /// shots at 0, 0.1 and 0.2 seconds and the next burst at 1.3.
    /// </summary>
    protected IEnumerator doWeaponFiring()
	{
		do
		{
            yield return new WaitUntil(() => { return eState == EWEAPON_STATE.Firing; });

            int Amount = FireAmmoConsume;
            while ( HasEnoughAmmo(Amount) && isPendingFire)
	        {
                int fireCount = FireComponent.FireMultipleCount;
                fireCount = Mathf.Max(1, fireCount);
                while (HasEnoughAmmo(Amount) && 0 < fireCount)
                {
                    FireAmmunition();
                    int tapCount = (null == ModifierComponent ? 0 : ModifierComponent.GetAdditionalMultiTapCount() );
                    while (0 < tapCount)
                    {
    					doFireAmmunition();
                        --tapCount;
                        yield return new WaitForSeconds(FireComponent.FireMultipleTime);
                    }
                    --fireCount;
                    yield return new WaitForSeconds(FireComponent.FireMultipleTime);
			}
                // The interval wait is skipped when the magazine is empty, so doWeaponActive can
                // start a reload sooner.
                if( HasEnoughAmmo(Amount) )
                {                      
                    yield return new WaitForSeconds(FireInterval);

                } 
	    }
            if (null != OnNotify_FireFinished)
			{
                OnNotify_FireFinished(this);
			}
            // Returning to Active lets doWeaponActive decide the next step, such as a reload.
            eState = EWEAPON_STATE.Active;
		} while (!isWeaponPutDown);

    }
    protected IEnumerator doWeaponReloading()
    {
        while (false == isWeaponPutDown)
        {
            yield return new WaitUntil(() => { return eState == EWEAPON_STATE.Reloading; });
            float reloadTime = AmmunitionComponent.ReloadTime;
            // The reload sound plays only for a locally controlled instigator.
            if (null != ReloadSound && null != Controller && Controller.IsLocalControll)
            {
                Controller.PlayOneAudio(ReloadSound, 1.0f);
            }
            if( null != OnNotify_AmmoReload )
            {
                OnNotify_AmmoReload(AmmunitionComponent, reloadTime);
            }

            // The refill happens only after the full wait. Meanwhile the state stays Reloading, so
            // doWeaponActive does nothing.
            yield return new WaitForSeconds(reloadTime);
            ForceReloadAmmo();
            eState = EWEAPON_STATE.Active;
        }
    }

#region Ammo&Projectile Management
    public bool HasInfiniteSpareAmmo()
    {
        return AmmunitionComponent.HasInfiniteSpareAmmo;
    }
    /// <summary>
    /// The ammunition component treats an Amount of 0 as 1.
    /// </summary>
    public bool HasEnoughAmmo(int Amount = 0)
    {
        return AmmunitionComponent.HasEnoughAmmo(Amount);
    }
    public bool HasSpareAmmo(int Amount = 0)
    {
        return AmmunitionComponent.HasSpareAmmo(Amount);
    }
    public bool HasAnyAmmo(int Amount)
    {
        return HasEnoughAmmo(Amount) || HasSpareAmmo(Amount);
    }
    public int AddAmmo(int Amount)
    {
        return AmmunitionComponent.AddAmmo(Amount);
    }
    public int RemoveAmmo(int Amount)
    {
        return AmmunitionComponent.RemoveAmmo(Amount);
    }

    public void ConsumeAmmo(int Amount)
    {
        AmmunitionComponent.ConsumeAmmo(Amount);
    }

	/// <summary>
	/// Only changes the state; doWeaponReloading does the refill after ReloadTime. Nothing happens
	/// without enough spare ammo for one shot.
	/// </summary>
	public void ReloadAmmo()
	{
        if (HasSpareAmmo(FireAmmoConsume))
        {
            eState = EWEAPON_STATE.Reloading;
        }
    }
    /// <summary>
    /// Refills at once, with no delay, no sound and no reload callback.
    /// </summary>
    public void ForceReloadAmmo()
    {
        AmmunitionComponent.ForceReloadAmmo();
    }
#endregion

}
