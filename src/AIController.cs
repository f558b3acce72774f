/*
 * Adds economy, skill and targeting on top of a pawn controller. Money and score are clamped at
 * zero, and skill points are clamped between 0 and 100. Each of the three fires its change event
 * only when the stored value actually changes. Kills, damage taken and hits add skill points, and
 * a skill can be cast only at 100 points, which resets the points to zero. The two
 * FindLOSAimTarget overloads and the LOS checks pick the nearest live opponent by walkable path
 * and weapon range.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIController : PawnController
{
	public delegate void ENotify_ValueUpdate(AIController thisCtl, int Value);

	protected SkillComponent SkillComp;

	[HideInInspector]
	public HUDHealthBar HealthBar;

	protected int currentMoneys;

	protected int currentScore;

	protected float currentSkillPoint;

	[HideInInspector]
	public float DamageMultiply = 1f;

	[HideInInspector]
	public float BeDamageMultiply = 1f;

	public int CurrentMoneys
	{
		get
		{
			return this.currentMoneys;
		}
		set
		{
			int oldMoneys = this.currentMoneys;
			// Negative results clamp to zero. For example, 30 minus 50 stores 0, and the event
			// reports 0.
			this.currentMoneys = Mathf.Max(0, value);
			if (oldMoneys != this.currentMoneys && null != this.OnNotify_MoneyChanged)
			{
				this.OnNotify_MoneyChanged(this, this.currentMoneys);
			}
		}
	}

	public int CurrentScore
	{
		get
		{
			return this.currentScore;
		}
		set
		{
			int oldScore = this.currentScore;
			this.currentScore = Mathf.Max(0, value);
			if (oldScore != this.currentScore && null != this.OnNotify_ScoreChanged)
			{
				this.OnNotify_ScoreChanged(this, this.currentScore);
			}
		}
	}

	public bool CanCastSkill
	{
		get
		{
			return 100f <= this.currentSkillPoint;
		}
	}

	public float CurrentSkillPoint
	{
		get
		{
			return this.currentSkillPoint;
		}
		set
		{
			float oldSkillPoint = this.currentSkillPoint;
			this.currentSkillPoint = Mathf.Max(0f, value);
			this.currentSkillPoint = Mathf.Min(100f, this.currentSkillPoint);
			if (oldSkillPoint != this.currentSkillPoint && null != this.OnNotify_SkillPointChanged)
			{
				// The event receives the value truncated to an integer, so 99.7 is reported as 99.
				this.OnNotify_SkillPointChanged(this, (int)this.currentSkillPoint);
			}
		}
	}

	public event AIController.ENotify_ValueUpdate OnNotify_MoneyChanged;

	public event AIController.ENotify_ValueUpdate OnNotify_ScoreChanged;

	public event AIController.ENotify_ValueUpdate OnNotify_SkillPointChanged;

	public override void Awake()
	{
		base.Awake();
		this.SkillComp = base.GetComponent<SkillComponent>();
	}

	public virtual void Start()
	{
		// The bar is sized from the pawn's max health. The later calls run only if the HUD
		// actually produced one.
		this.HealthBar = GameHUD.Instance.CreateHealthBar(this.ControllPawn.MaxHealth);
		if (null != this.HealthBar)
		{
			this.HealthBar.BindTarget(this.ControllPawn);
			this.HealthBar.SetName(this.AiName);
			this.HealthBar.SetHealth(this.ControllPawn.Health);
		}
	}

	public virtual void FixedUpdate()
	{
		if (null != this.ControllPawn && this.ControllPawn.IsAlive && null != this.SkillComp && this.SkillComp.NeedTicked)
		{
			this.SkillComp.TickSpecial(this, Time.fixedDeltaTime);
		}
	}

	public override void Respawn()
	{
		base.Respawn();
		this.CurrentSkillPoint = 0f;
		this.DamageMultiply = 1f;
		this.BeDamageMultiply = 1f;
		if (null != this.SkillComp)
		{
			this.SkillComp.ReInit(this);
		}
	}

	public bool UseQSkill()
	{
		// Skill points reset only when the skill component reports a successful cast.
		if (null != this.ControllPawn && this.ControllPawn.IsAlive && this.CanCastSkill && null != this.SkillComp && this.SkillComp.UseSkill(this))
		{
			this.CurrentSkillPoint = 0f;
			return true;
		}
		return false;
	}

	public void SpawnDefaultWeapon()
	{
		GameObject weaponDefault = this.goalParameter.WeaponDefault;
		if (null != weaponDefault)
		{
			int weaponID = FactoryWeapons.Instance.GetWeaponID(weaponDefault);
			// A weapon ID of -1 means the prefab was not found in the factory, and nothing is
			// given.
			if (weaponID != -1)
			{
				FactoryWeapons.Instance.GiveOrSpawnWeapon(this.ControllPawn, weaponID);
			}
		}
	}

	/// <summary>
	/// Locally controlled killers get the plain drop, while others get it multiplied by the
	/// difficulty money factor. For example, DropMoneys 20 with factor 2 adds 40 to both score and
	/// money. Same-team kills earn nothing.
	/// </summary>
	public override void NotifyPawnKilled(AController dmgKilled)
	{
		base.NotifyPawnKilled(dmgKilled);
		int moneyFactor;
		if (this.IsLocalControll)
		{
			moneyFactor = 1;
		}
		else
		{
			moneyFactor = Singleton<GlobalDifficulty>.Instance.Ratio_MoneyFactor;
		}
		if (!dmgKilled.IsSameTeam(this))
		{
			this.CurrentScore += dmgKilled.DropMoneys * moneyFactor;
			this.CurrentMoneys += dmgKilled.DropMoneys * moneyFactor;
			this.CurrentSkillPoint += (int)(dmgKilled.DropMoneys * this.goalParameter.SkillPoint_KillFactor);
		}
	}

	public override void NotifyTakeDamage(int dmgAmount, GameObject dmgInstigator)
	{
		base.NotifyTakeDamage(dmgAmount, dmgInstigator);
		// Skill points from damage taken are granted only when a damager is recorded.
		if (null != this.LastDamager)
		{
			this.CurrentSkillPoint += (int)(dmgAmount * this.goalParameter.SkillPoint_DamageFactor);
		}
	}

	public override void NotifyHitTarget(int dmgAmount, GameObject dmgTarget)
	{
		base.NotifyHitTarget(dmgAmount, dmgTarget);
		if (null != dmgTarget)
		{
			this.CurrentSkillPoint += (int)(dmgAmount * this.goalParameter.SkillPoint_HitFactor);
		}
	}

	public override int NotifyActualDamage(int dmgAmount, GameObject dmgInstigator, Vector3 hitLoc)
	{
		// A living pawn's skill component may rewrite incoming damage. Otherwise the amount passes
		// through unchanged.
		if (null != this.ControllPawn && this.ControllPawn.IsAlive && null != this.SkillComp && this.SkillComp.NeedActualDamage)
		{
			return this.SkillComp.CalcActualDamage(this, dmgAmount);
		}
		return dmgAmount;
	}

	protected void doNotifyBonusBar(AController dmgKiller)
	{
		if (0 < this.DropMoneys && dmgKiller.IsLocalControll)
		{
			HUDBonusBar bonusBar = GameHUD.Instance.CreateBonusBar();
			if (null != bonusBar)
			{
				bonusBar.SetPosition(base.transform.position);
				bonusBar.SetValue(this.DropMoneys);
			}
		}
	}

	public override void NotifyPawnDied(AController dmgKiller)
	{
		// DropMoneys is drawn and deducted first, so the bonus bar shown below reports the amount
		// taken.
		this.DropMoneys = this.dropRandom_Money();
		this.CurrentMoneys -= this.DropMoneys;
		base.NotifyPawnDied(dmgKiller);
		this.doNotifyBonusBar(dmgKiller);
		if (null != this.HealthBar)
		{
			this.HealthBar.doShowHealth(false);
			this.HealthBar.doBlinkHealth(false);
		}
		if (null != this.SkillComp)
		{
			this.SkillComp.NotifyPawnDied(this, dmgKiller);
		}
	}

	/// <summary>
	/// Measures from the weapon's aim start trace, using 3D distance for nearest and requiring 2D
	/// distance under fire range. The walk test runs only if isTestCollider is true.
	/// </summary>
	public ATargetable FindLOSAimTarget(bool isTestCollider)
	{
		ATargetable result = null;
		List<AController> allControllers = GameManager.Instance.thisGMode.AllControllers;
		Weapon currWeapon = this.ControllPawn.CurrWeapon;
		Vector3 aimStartTrace = currWeapon.GetAimStartTrace(0);
		float nearestDist = 9999999f;
		foreach (AController candidate in allControllers)
		{
			if (this.isValidTarget(candidate) && this.doCheckLOSAimTarget(currWeapon, aimStartTrace, candidate, isTestCollider))
			{
				float dist = Vector3.Distance(candidate.Location, aimStartTrace);
				if (dist < nearestDist)
				{
					result = candidate.ControllTarget;
					nearestDist = dist;
				}
			}
		}
		return result;
	}

	public ATargetable FindLOSAimTarget()
	{
		ATargetable result = null;
		List<AController> allControllers = GameManager.Instance.thisGMode.AllControllers;
		Weapon currWeapon = this.ControllPawn.CurrWeapon;
		Vector3 location = this.Location;
		Vector3 facing = this.cachedTransform.right;
		if (!this.ControllPawn.HasFaceRight)
		{
			facing *= -1f;
		}
		// A full width of pi (pi/2 each side) means the whole half-plane in front of the facing.
		float fOV = Mathf.PI;
		float nearestDist = 9999999f;
		foreach (AController candidate in allControllers)
		{
			if (!this.isValidTarget(candidate))
			{
				continue;
			}
			if (!this.doCheckLOSAimTarget(currWeapon, location, candidate, true))
			{
				continue;
			}
			if (!MathUtility.IsSecondInFOVOfFirst(this.Location, facing, candidate.Location, fOV))
			{
				continue;
			}
			float dist = Vector3.Distance(candidate.Location, location);
			if (dist < nearestDist)
			{
				result = candidate.ControllTarget;
				nearestDist = dist;
			}
		}
		return result;
	}

	/// <summary>
	/// Line of sight here means a walkable path wide enough for this pawn's collision radius. The
	/// weapon argument is not consulted.
	/// </summary>
	protected bool doCheckLOSTarget(Weapon currWeapon, AController Other)
	{
		if (this == Other || null == Other.ControllTarget || !Other.ControllTarget.IsAlive)
		{
			return false;
		}
		float radius = 0f;
		float halfHeight = 0f;
		this.ControllPawn.GetCollisionCylinder(out radius, out halfHeight);
		return this.CanWalkBetween(this.Location, Other.Location, radius, false);
	}

	protected bool doCheckLOSAimTarget(Weapon currWeapon, Vector3 AimStartTrace, AController Other, bool isTestCollider)
	{
		Vector3 toTarget = Other.Location - AimStartTrace;
		bool result = false;
		// Range uses 2D distance, and a target exactly at FireRange is out of range.
		if (Vector3Extensions.Size2D(toTarget) >= currWeapon.FireRange)
		{
			result = false;
		}
		else if (this == Other || null == Other.ControllTarget || !Other.ControllTarget.IsAlive)
		{
			result = false;
		}
		else
		{
			result = true;
			if (isTestCollider)
			{
				float radius = 0f;
				float halfHeight = 0f;
				this.ControllPawn.GetCollisionCylinder(out radius, out halfHeight);
				result = this.CanWalkBetween(AimStartTrace, Other.Location, radius, false);
			}
		}
		return result;
	}
}
