/*
 * Local player controller that adds auto-aim, a HUD reload bar and player-side messages on top of
 * AIController. While firing or reloading it periodically reacquires a line-of-sight target and
 * steers the weapon toward it, and manual aiming is ignored while that target lives; otherwise the
 * lock is dropped. It counts hits for an analytics report on death and signals low health on each
 * health change.
 */
using UnityEngine;

public class AIPlayer : AIController {
	protected HUDReloadingBar	reloadBars	= null;
	protected ATargetable		autoAimingTarget;
	protected float				autoAimingTime;
	protected float				autoAimingUpdate;
	public int HitCount = 0;
	public bool HasAimingTarget { get { return null != autoAimingTarget; } }
	
	//------------------------------------------------
	public override void Awake()
	{
		base.Awake();
		IsLocalControll		= true;
		autoAimingTime		= 0f;
		autoAimingUpdate	= 0f;
		autoAimingTarget	= null;
	}

	public override void Start()
	{
		base.Start();

		//-- Bind reload bar
		this.reloadBars = MonoSingleton<GameHUD>.Instance.CreateReloadingBar();
		if( null != this.reloadBars ) {
			this.reloadBars.BindPlayer( this.ControllPawn );
		}
		// Both steps use ControllPawn, so a pawn must already be possessed when Start runs.
		ControllPawn.OnNotify_HealthChanged += new Targetable.ENotify_Changed(OnNotifyHealthChange);
	}

	public override void Respawn() {
		base.Respawn();
		autoAimingTime		= 0f;
		autoAimingUpdate	= 0f;
		autoAimingTarget	= null;
		HitCount = 0;
	}
	
	public override void FixedUpdate()
	{
		if( !this.IsAlive ) return;
		
		base.FixedUpdate();
		
		if( !this.IsFiring && !this.IsReloading ) {
			this.doAimingUnlock();
		} else {
			// Retargets at most once per TIME_AUTO_AIMING seconds; resetting autoAimingTime lets
			// the new target be aimed at in the same tick.
			if( IsAutoAiming && autoAimingUpdate < Time.time ) {
				this.autoAimingTarget = FindLOSAimTarget(true);
				this.autoAimingUpdate = Time.time + GlobalConst.TIME_AUTO_AIMING;
				this.autoAimingTime = 0f;
			}
			
			if( null != this.autoAimingTarget && this.autoAimingTarget.IsAlive && autoAimingTime < Time.time ) {
				//-- Make turn-rotation smooth
				this.autoAimingTime = Time.time + 0.05f;
				AdjustWeaponAiming( autoAimingTarget.Location, true );
			}
		}
	}
	
	public void ControllWeaponAiming( Vector3 AimingDir, bool isUpdateSelf = true ) {
		// Manual aim applies only when no live auto-aim target holds the weapon.
		if( null == autoAimingTarget || !autoAimingTarget.IsAlive ) {
			SetWeaponAiming( AimingDir, isUpdateSelf );
		}
	}

	//------------------------------------------------
	protected void doAimingUnlock() {
		this.autoAimingTime		= 0f;
		this.autoAimingUpdate	= 0f;
		this.autoAimingTarget	= null;
	}

	/// <summary>
	/// Drops 70% of the player's money rounded up: 15 gives 11.
	/// </summary>
	protected override int dropRandom_Money() {
		return Mathf.CeilToInt(this.CurrentMoneys * 0.7f);
	}	

	protected float doTakeAimAndShoot( Targetable Target ) {
		if( null == Target ) { return 0f; }

		Weapon thisWeapon = ControllPawn.CurrWeapon;

		// Fires for one FireInterval, then stops; the target is only null-checked and the result
		// is always 0.
		if( !this.IsFiring ) {
			StartFire();
			
			StartCoroutine(doDelayAction(thisWeapon.FireInterval, delegate {
				StopFire();
			}));
		}
		return 0f;
	}	

	
	//------------------------------------------------
	public override void NotifyPawnKilled( AController dmgKilled ) {
		base.NotifyPawnKilled( dmgKilled );
		
		Messenger.Broadcast( MessageTypes.PlayerUpdateScore );
		Messenger.Broadcast( MessageTypes.PlayerUpdateMoney );
	}

	public override void NotifyPawnDied( AController dmgKiller ) {
		// Analytics are sent only for a weapon with finite spare ammo, and before base handling.
		if (!ControllPawn.CurrWeapon.HasInfiniteSpareAmmo ()) {
			Singleton<GameAnalyticsReport>.Instance.doReport_FirearmHitAndFire (ControllPawn.CurrWeapon.name, HitCount, ControllPawn.AllWeaponFireCount, MonoSingleton<GameManager>.Instance.thisGMode.KilledAgentCount);
		}
		base.NotifyPawnDied( dmgKiller );
		if( null != this.reloadBars ) {
			this.reloadBars.doShowReloadBar( false, 0f );
		}
		
		StartCoroutine(doDelayAction(1f, delegate {
			Messenger.Broadcast( MessageTypes.PlayerDie );
			
			//-- Make delay and remove all action
			StopAllCoroutines();
		}));
	}

	public override void NotifyHitTarget( int dmgAmount, GameObject dmgTarget ) {
		base.NotifyHitTarget (dmgAmount, dmgTarget);

		HitCount ++;
	}

	protected void OnNotifyHealthChange( int oldValue, int newValue ) {
		// Compares the pawn's current Health, not newValue, and broadcasts on every change, so
		// listeners get true or false each time.
		float lowHealth = ControllPawn.MaxHealth * GlobalConst.HEALTH_LOW_RATE;
		if (ControllPawn.Health <= lowHealth) {
			Messenger<bool>.Broadcast(MessageTypes.PlayerLowBlood,true);
		}
		else {
			Messenger<bool>.Broadcast(MessageTypes.PlayerLowBlood,false);
		}
	}
}
