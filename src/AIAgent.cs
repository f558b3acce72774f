/*
 * Drives a computer-controlled fighter that senses opponents, picks one as its enemy, steers, and
 * fires at it on each physics step. FixedUpdate runs the steps in a fixed order: goal processing,
 * steering and movement, enemy selection, goal arbitration, vision refresh, then aiming and
 * shooting. NoticedList holds one sensing record per opponent. UpdateWithVision and
 * UpdateWithNoise write those records, and the targeting and shooting steps read them. The three
 * regulator timers that throttle targeting, arbitration and vision are built in Respawn, not
 * Awake. On death the agent drops health, ammo or a weapon, depending on whether the match is
 * free-for-all or teamed.
 */
using UnityEngine;
using System.Collections.Generic;
using PathFinder2D.Unity;

public class AIAgent : AIController
{
	/// <summary>
	/// Per-opponent sensing record. The -1000 defaults make a new entry count as long unsensed. For
	/// example, with NoticedSpan 5 at Time.time 3, the age is 3 - (-1000) = 1003, so the entry
	/// cannot be chosen as enemy until vision or noise stamps it.
	/// </summary>
	public class NoticedTarget
	{
		/// <summary>
		/// Stamped by vision only while the opponent is in the field of view, and by every valid
		/// noise event. Targeting accepts the opponent while this is at most NoticedSpan seconds
		/// old.
		/// </summary>
		public float TimeLastSensed;

		/// <summary>
		/// Set only when WithinFOV changes from false to true. Reaction time before firing is
		/// measured from this moment.
		/// </summary>
		public float TimeBecameVisible;

		/// <summary>
		/// Read by doTakeAimAndShoot to keep aiming for AimPersistance seconds after the target
		/// drops out of sight.
		/// </summary>
		public float TimeLastVisible;

		/// <summary>
		/// Vision updates it whenever the opponent is in the field of view. Noise updates it only
		/// when doCheckLOSTarget passes.
		/// </summary>
		public Vector3 LastSensedPosition;

		public bool WithinFOV;

		public bool WithinShootable;

		public NoticedTarget()
		{
			this.TimeLastSensed = -1000f;
			this.TimeBecameVisible = -1000f;
			this.TimeLastVisible = 0f;
			this.LastSensedPosition = Vector3.one * -1000f;
			this.WithinFOV = false;
			this.WithinShootable = false;
		}
	}

	/// <summary>
	/// Entries are added but only removed through RemoveOpponent (or cleared by AIMonster_Dog's
	/// SetForceTarget), so stale opponents stay here until something calls it.
	/// </summary>
	protected Dictionary<AController, NoticedTarget> NoticedList;

	protected AIGoal_Parameter goalParams;

	protected AIGoal_Thinker goalThinker;

	protected AIBehavior goalBehavior;

	protected RegulatorTimer rtVision;

	protected RegulatorTimer rtTargeting;

	protected RegulatorTimer rtArbitration;

	/// <summary>
	/// Chosen from NoticedList keys by doBotAnalysis_CheckTarget and null when nothing qualifies.
	/// The indexed target properties below rely on this key still being present.
	/// </summary>
	protected AController currEnemy;

	/// <summary>
	/// Seconds after TimeLastSensed during which a noticed opponent can still be picked as enemy.
	/// </summary>
	protected float NoticedSpan = 5f;

	public AIGoal_Parameter GParamPtr
	{
		get
		{
			return this.goalParams;
		}
	}

	public AIGoal_Thinker ThinkerPtr
	{
		get
		{
			return this.goalThinker;
		}
	}

	public AIBehavior BehaviorPtr
	{
		get
		{
			return this.goalBehavior;
		}
	}

	public bool IsTargetPresent
	{
		get
		{
			return null != this.currEnemy;
		}
	}

	public bool IsTargetWithinFOV
	{
		get
		{
			// The lookup expects currEnemy to be a key of NoticedList, which RemoveOpponent keeps
			// true by clearing currEnemy together with the entry.
			return (!(null != this.currEnemy)) ? false : this.NoticedList[this.currEnemy].WithinFOV;
		}
	}

	public bool IsTargetShootable
	{
		get
		{
			return (!(null != this.currEnemy)) ? false : this.NoticedList[this.currEnemy].WithinShootable;
		}
	}

	public Vector3 TargetPosition
	{
		get
		{
			// Returns a far-off sentinel of -1000 on each axis when there is no enemy, unlike
			// TargetRecordedPosition, which returns zero.
			return (!(null != this.currEnemy)) ? (Vector3.one * -1000f) : this.currEnemy.Location;
		}
	}

	public Vector3 TargetRecordedPosition
	{
		get
		{
			return (!(null != this.currEnemy)) ? Vector3.zero : this.NoticedList[this.currEnemy].LastSensedPosition;
		}
	}

	public override void Awake()
	{
		base.Awake();
		this.goalParams = base.GetComponent<AIGoal_Parameter>();
		this.goalThinker = new AIGoal_Thinker(this);
		this.goalBehavior = new AIBehavior(this);
		this.NoticedList = new Dictionary<AController, NoticedTarget>();
	}

	public override void Start()
	{
		base.Start();
		this.doUpdateTeam();
	}

	public override void Respawn()
	{
		base.Respawn();
		// The periods come from goalParams, so timers restart fresh on every respawn. NoticedList
		// is kept across respawns.
		this.rtVision = new RegulatorTimer(this.goalParams.TimePS_Vision);
		this.rtTargeting = new RegulatorTimer(this.goalParams.TimePS_Targeting);
		this.rtArbitration = new RegulatorTimer(this.goalParams.TimePS_Arbitration);
		this.goalThinker.RemoveAllSubgoals();
		this.currEnemy = null;
		this.doUpdateTeam();
	}

	/// <summary>
	/// Marks the health bar of any agent not on the player's team with a red name and keeps it
	/// always visible.
	/// </summary>
	protected void doUpdateTeam()
	{
		if (null == this.HealthBar || this.IsSameTeam(GameManager.Instance.thisGMode.PlayerTeam))
		{
			return;
		}
		this.HealthBar.SetRedName();
		this.HealthBar.SetAlwaysShow();
	}

	public override void FixedUpdate()
	{
		// Movement in this step uses the TargetAgent set by the previous targeting pass, because
		// doUpdateBehavior runs before doBotAnalysis_CheckTarget. Shooting uses the enemy picked
		// in this same step.
		base.FixedUpdate();
		if (!this.IsAlive || this.IsPauseAI)
		{
			return;
		}
		this.goalThinker.Process();
		this.doUpdateBehavior();
		this.doBotAnalysis_CheckTarget();
		this.doBotAnalysis_CheckGoal();
		this.doBotAnalysis_UpdateVision();
		this.doTakeAimAndShoot();
	}

	public void RemoveOpponent(AController Opponent)
	{
		if (this.NoticedList.ContainsKey(Opponent))
		{
			this.NoticedList.Remove(Opponent);
			if (Opponent == this.currEnemy)
			{
				this.currEnemy = null;
			}
		}
	}

	/// <summary>
	/// Line of sight is checked first as a walkable path sized to the pawn, then the opponent's
	/// bearing is tested against the field of view. An opponent that fails the path check loses
	/// both flags.
	/// </summary>
	public void UpdateWithVision(List<AController> allCtls)
	{
		Weapon currWeapon = this.ControllPawn.CurrWeapon;
		// The difficulty ratio scales the degree value before conversion. For example, FieldOfView
		// 90 with ratio 0.5 gives 45 degrees, about 0.785 radians.
		float playerFov = Mathf.Deg2Rad * (Singleton<GlobalDifficulty>.Instance.Ratio_FieldOfView * this.goalParams.FieldOfView);
		// The transform's right axis points forward only when facing right, so it is flipped
		// otherwise (as in FindLOSAimTarget).
		Vector3 facing = this.cachedTransform.right;
		if (!this.ControllPawn.HasFaceRight)
		{
			facing *= -1f;
		}
		foreach (AController opponent in allCtls)
		{
			if (!this.isValidTarget(opponent))
			{
				continue;
			}
			if (!this.NoticedList.ContainsKey(opponent))
			{
				this.NoticedList.Add(opponent, new NoticedTarget());
			}
			NoticedTarget noticedTarget = this.NoticedList[opponent];
			if (this.doCheckLOSTarget(currWeapon, opponent))
			{
				noticedTarget.WithinShootable = true;
				// The difficulty-scaled radian FOV applies only to AIPlayer targets; others get
				// goalParams.FieldOfView in radians, unscaled.
				float fov = (!(null != opponent as AIPlayer)) ? Mathf.Deg2Rad * this.goalParams.FieldOfView : playerFov;
				if (MathUtility.IsSecondInFOVOfFirst(this.Location, facing, opponent.Location, fov))
				{
					noticedTarget.TimeLastSensed = Time.time;
					noticedTarget.LastSensedPosition = opponent.Location;
					noticedTarget.TimeLastVisible = Time.time;
					if (!noticedTarget.WithinFOV)
					{
						noticedTarget.WithinFOV = true;
						noticedTarget.TimeBecameVisible = noticedTarget.TimeLastVisible;
					}
				}
				else
				{
					noticedTarget.WithinFOV = false;
				}
			}
			else
			{
				noticedTarget.WithinFOV = false;
				noticedTarget.WithinShootable = false;
			}
		}
	}

	/// <summary>
	/// Noise always refreshes TimeLastSensed, even when the path is blocked, so a heard opponent
	/// stays selectable for NoticedSpan seconds. It never changes WithinFOV.
	/// </summary>
	public void UpdateWithNoise(AController Other)
	{
		if (!this.isValidTarget(Other))
		{
			return;
		}
		Weapon currWeapon = this.ControllPawn.CurrWeapon;
		if (!this.NoticedList.ContainsKey(Other))
		{
			this.NoticedList.Add(Other, new NoticedTarget());
		}
		NoticedTarget noticedTarget = this.NoticedList[Other];
		if (this.doCheckLOSTarget(currWeapon, Other))
		{
			noticedTarget.WithinShootable = true;
			noticedTarget.LastSensedPosition = Other.Location;
		}
		else
		{
			noticedTarget.WithinShootable = false;
		}
		noticedTarget.TimeLastSensed = Time.time;
	}

	/// <summary>
	/// Rates remaining ammo against the starting total, capped at 1. For example, MaxMagSize 30
	/// with 4 initial magazines gives 120, so 60 left rates 0.5 and 150 left rates 1. Infinite
	/// spare ammo short-circuits to 1 only when ammoInfinite is true.
	/// </summary>
	protected float doBotAmmoRating(Weapon ammoWeapon, bool ammoInfinite = true)
	{
		if (null == ammoWeapon)
		{
			return 0f;
		}
		WeaponAmmunitionComponent ammunitionComponent = ammoWeapon.AmmunitionComponent;
		if (ammunitionComponent.HasInfiniteSpareAmmo && ammoInfinite)
		{
			return 1f;
		}
		int initialAmmo = ammunitionComponent.MaxMagSize * ammunitionComponent.InitialMagazines;
		int totalRemainingAmmoForHUD = ammoWeapon.AmmunitionComponent.TotalRemainingAmmoForHUD;
		return Mathf.Min(1f, (float)totalRemainingAmmoForHUD / (float)initialAmmo);
	}

	public float BotRatingWeapon(string WeaponType)
	{
		Weapon ammoWeapon = null;
		// An empty type string selects the currently held weapon.
		if (WeaponType.Length == 0)
		{
			ammoWeapon = this.ControllPawn.CurrWeapon;
		}
		else
		{
			ammoWeapon = this.ControllPawn.FindWeaponType(WeaponType);
		}
		return this.doBotAmmoRating(ammoWeapon, true);
	}

	/// <summary>
	/// For example, health 50 of 200 rates 0.25.
	/// </summary>
	public float BotRatingHealth()
	{
		return (float)this.ControllPawn.Health / (float)this.ControllPawn.MaxHealth;
	}

	/// <summary>
	/// The rating lies between 0 and 1.4: 0.3 when not reloading, 0.1 for infinite spare ammo, plus
	/// the ammo ratio computed from counts even for infinite weapons. For example, a finite weapon
	/// not reloading with 60 of 120 rounds rates 0.8.
	/// </summary>
	public float BotRatingFire()
	{
		Weapon currWeapon = this.ControllPawn.CurrWeapon;
		float rating = 0f;
		if (null != currWeapon)
		{
			if (!currWeapon.IsReloading)
			{
				rating += 0.3f;
			}
			WeaponAmmunitionComponent ammunitionComponent = currWeapon.AmmunitionComponent;
			if (ammunitionComponent.HasInfiniteSpareAmmo)
			{
				rating += 0.1f;
			}
			rating += this.doBotAmmoRating(currWeapon, false);
		}
		return rating;
	}

	protected void doBotAnalysis_UpdateVision()
	{
		if (!this.goalParams.EnablePS_Vision || !this.rtVision.IsReady())
		{
			return;
		}
		// The roll is 0 to 99, so a Ratio_UpdateVision of 70 scans on about 70% of ready ticks.
		int roll = UnityEngine.Random.Range(0, 100);
		if (roll < Singleton<GlobalDifficulty>.Instance.Ratio_UpdateVision)
		{
			this.UpdateWithVision(GameManager.Instance.thisGMode.AllControllers);
		}
	}

	protected void doBotAnalysis_CheckGoal()
	{
		if (this.goalParams.EnablePS_Arbitration && this.rtArbitration.IsReady())
		{
			this.goalThinker.Evaluator();
		}
	}

	/// <summary>
	/// Picks the nearest recently sensed valid opponent within a 2D distance cap of the smaller of
	/// weapon range and 10. For example, with weapon range 25 the cap is 10, and opponents at 6 and
	/// 8 resolve to the one at 6. An opponent exactly at the cap is excluded.
	/// </summary>
	protected void doBotAnalysis_CheckTarget()
	{
		if (!this.goalParams.EnablePS_Targeting || !this.rtTargeting.IsReady())
		{
			return;
		}
		float aggression = this.goalParams.Aggressive * Singleton<GlobalDifficulty>.Instance.Ratio_Aggressive;
		float weaponRange = (!(null != this.ControllPawn.CurrWeapon)) ? 10f : this.ControllPawn.CurrWeapon.FireRange;
		float nearestDist = Mathf.Min(weaponRange, 10f);
		float time = Time.time;
		AController nearestEnemy = null;
		foreach (KeyValuePair<AController, NoticedTarget> entry in this.NoticedList)
		{
			AController opponent = entry.Key;
			if (this.isValidTarget(opponent))
			{
				if (this.NoticedSpan >= time - entry.Value.TimeLastSensed)
				{
					float roll = UnityEngine.Random.Range(0f, 100f);
					// Non-player opponents always qualify. AIPlayer opponents qualify only when
					// the scaled aggression beats a fresh 0 to 100 roll, so they can be skipped on
					// some passes.
					if (!(null != opponent as AIPlayer) || aggression > roll)
					{
						float dist = Vector3Extensions.Size2D(opponent.Location - this.Location);
						if (dist < nearestDist)
						{
							nearestDist = dist;
							nearestEnemy = opponent;
						}
					}
				}
			}
		}
		this.currEnemy = nearestEnemy;
		if (null == this.currEnemy)
		{
			// With no enemy the weapon aim is reset. The code then continues and clears separation
			// in the else branch below.
			this.AdjustWeaponAiming(Vector3.zero, true);
		}
		AIPlayer enemyPlayer = this.currEnemy as AIPlayer;
		AIAgent enemyAgent = this.currEnemy as AIAgent;
		if (null != enemyAgent)
		{
			// If the enemy agent is already separating from this agent, this branch is skipped and
			// the AIPlayer test below decides, so both agents of a mutually targeting pair do not
			// push apart.
			if (!enemyAgent.BehaviorPtr.SeparationOn || this != enemyAgent.BehaviorPtr.TargetAgent)
			{
				this.goalBehavior.TargetAgent = enemyAgent;
				this.goalBehavior.SeparationOn = true;
				return;
			}
		}
		if (null != enemyPlayer)
		{
			this.goalBehavior.TargetAgent = enemyPlayer;
			this.goalBehavior.SeparationOn = true;
		}
		else
		{
			this.goalBehavior.TargetAgent = null;
			this.goalBehavior.SeparationOn = false;
		}
	}

	/// <summary>
	/// Moves along the summed steering force. Only when there is no enemy does the agent turn to
	/// face TargetPos, flattened to the horizontal plane.
	/// </summary>
	protected virtual void doUpdateBehavior()
	{
		Vector3 direction = this.goalBehavior.CalculateForce();
		this.MoveTowards(direction);
		if (null == this.currEnemy)
		{
			Vector3 lookDirection = this.goalBehavior.TargetPos - this.Location;
			lookDirection.y = 0f;
			this.RotateTowards(lookDirection);
		}
	}

	/// <summary>
	/// Leads the shot by the enemy's velocity over distance / (1 + enemy max speed). For example,
	/// distance 12 with max speed 5 gives 2 seconds, and a velocity of (3,0,0) shifts the aim 6
	/// units. Non-AIController enemies are not led.
	/// </summary>
	protected Vector3 doPredictFuturePositionOfTarget(Vector3 aimingPos)
	{
		Vector3 toTarget = aimingPos - this.Location;
		float baseSpeed = 1f;
		AIController enemyController = this.currEnemy as AIController;
		if (null != enemyController)
		{
			float leadTime = toTarget.magnitude;
			leadTime /= baseSpeed + enemyController.MovementComponent.ModifiedMaxSpeed;
			return aimingPos + enemyController.MovementComponent.Velocity * leadTime;
		}
		return aimingPos;
	}

	/// <summary>
	/// Returns FireInterval when firing and 0 otherwise; FixedUpdate ignores the value.
	/// </summary>
	protected float doTakeAimAndShoot()
	{
		if (null == this.currEnemy)
		{
			return 0f;
		}
		Weapon currWeapon = this.ControllPawn.CurrWeapon;
		if (null == currWeapon)
		{
			return 0f;
		}
		float aimPersistence = this.goalParams.AimPersistance * Singleton<GlobalDifficulty>.Instance.Ratio_AimPersistance;
		NoticedTarget noticedTarget = this.NoticedList[this.currEnemy];
		float time = Time.time;
		// The agent keeps tracking while the target is shootable, or for AimPersistance seconds
		// after it was last in view.
		if (noticedTarget.WithinShootable || time - noticedTarget.TimeLastVisible < aimPersistence)
		{
			Vector3 aimPos = this.currEnemy.Location;
			if (currWeapon.AimPredict)
			{
				aimPos = this.doPredictFuturePositionOfTarget(aimPos);
			}
			float reactionTime = this.goalParams.ReactionTime * Singleton<GlobalDifficulty>.Instance.Ratio_ReactionTime;
			// The target must also have stayed in view longer than the reaction time. For example,
			// with ReactionTime 0.5 and ratio 1, a target that became visible at 10.0 draws fire
			// only after 10.5.
			if (noticedTarget.WithinFOV && time - noticedTarget.TimeBecameVisible > reactionTime)
			{
				this.AdjustWeaponAiming(aimPos, true);
				// Each burst starts once and is stopped after FireInterval by a coroutine. The
				// IsFiring check keeps a running burst from restarting.
				if (!this.IsFiring)
				{
					this.StartFire();
					base.StartCoroutine(this.doDelayAction(currWeapon.FireInterval, delegate
					{
						this.StopFire();
					}));
				}
				return currWeapon.FireInterval;
			}
		}
		this.AdjustWeaponAiming(Vector3.zero, true);
		return 0f;
	}

	public override void NotifyPawnDied(AController dmgKiller)
	{
		base.NotifyPawnDied(dmgKiller);
		if (this.AiTeam == GlobalConst.TEAM_FREE2ALL)
		{
			this.NotifyDropped_FreeAll();
		}
		else
		{
			this.NotifyDropped_Teamed();
		}
	}

	private void doDroppedHealth(bool isBig = false)
	{
		FactoryDroppedPickup.Instance.DropHealth(this.Location, isBig);
	}

	private void doDroppedAmmo()
	{
		Weapon currWeapon = this.ControllPawn.CurrWeapon;
		// Weapons with infinite spare ammo drop nothing here.
		if (null != currWeapon && !currWeapon.HasInfiniteSpareAmmo())
		{
			FactoryDroppedPickup.Instance.DropAmmo(this.Location, currWeapon.WeaponAmmoClass);
		}
	}

	private void doDroppedWeapon()
	{
		Weapon currWeapon = this.ControllPawn.CurrWeapon;
		FactoryDroppedPickup.Instance.DropWeapon(this.Location, currWeapon.WeaponID);
	}

	public void NotifyDropped_FreeAll()
	{
		int roll = UnityEngine.Random.Range(0, 100);
		if (this.GParamPtr.bShouldDropAmmo && roll <= this.GParamPtr.DropAmmo_Factor)
		{
			this.doDroppedAmmo();
			return;
		}
		// Random.Range(0, 2) yields 0 or 1, so on a failed or disabled ammo drop a big health
		// pickup comes about half the time.
		this.doDroppedHealth(0 < UnityEngine.Random.Range(0, 2));
	}

	public void NotifyDropped_Teamed()
	{
		// One roll is shared by both checks, so both pickups can drop. For example, a roll of 20
		// against factors 30 and 50 drops health and ammo.
		int roll = UnityEngine.Random.Range(0, 100);
		if (!this.GParamPtr.IsBoss)
		{
			if (this.GParamPtr.bShouldDropHealth && roll <= this.GParamPtr.DropHealth_Factor)
			{
				this.doDroppedHealth(false);
			}
			if (this.GParamPtr.bShouldDropAmmo && roll <= this.GParamPtr.DropAmmo_Factor)
			{
				this.doDroppedAmmo();
			}
		}
		else if (roll <= this.GParamPtr.DropHealth_Factor)
		{
			this.doDroppedHealth(true);
		}
		else
		{
			this.doDroppedWeapon();
		}
	}
}
