/*
 * Holds a weapon's projectile settings, which WeaponModifierComponent changes at runtime, and
 * turns them into fired projectiles. SpawnProjectile asks the FactoryProjectiles singleton for an
 * instance and, when it carries a Projectile, ProcessProjectileFire copies damage, team, scale and
 * movement flags onto it and its ProjectileMoveComponent. Damage goes through
 * getAdditionalHitDamage, which adds the modifier's bonus and the instigator's DamageMultiply.
 */
using UnityEngine;

public class WeaponProjectileComponent : WeaponComponent
{
	protected WeaponModifierComponent ModifierComponent;

	public GameObject ProjectileClass;

	/// <summary>
	/// [Range] only bounds the Inspector slider; modifier upgrades can push these values past it at
	/// runtime.
	/// </summary>
	[Range(1f, 50f)]
	public float InitialMoveSpeed;

	public float HitDamage;

	public float HitRadius;

	public float HitMomentum;

	[Range(0f, 20f)]
	public int MaxBounceCount;

	public bool bShouldStick;

	public bool bShouldBounce;

	public bool bShouldExplode;

	public bool bShouldThrough;

	public bool bShouldFission;

	public bool bShouldTracking;

	public bool bShouldRubberized;

	public bool bShouldExplode_NotSelf;

	public bool bShouldExplode_NotTeamed;

	public bool bShouldBounceFission;

	public int FissionNums;

	public float FissionDistance;

	public float ZoomScale;

	[Range(5f, 100f)]
	public float MaxMoveSpeed = 30f;

	public float MaxBoundDistance = 10f;

	public float ExplosiveFactor = 3f;

	public float ExplosiveMomentum = GlobalConst.BASE_EXPLOSIVE_MOMENTUM;

	[Range(1f, 10f)]
	public int MaxThroughCount = 1;

	public bool bOnlyBounceWorldGeometry = true;

	public float FissionAngle = 0.45f;

	public WeaponProjectileComponent()
	{
	}

	public override void InitializeComponent()
	{
		this.ModifierComponent = base.GetComponent<WeaponModifierComponent>();
	}

	public override void ResetComponent()
	{
	}

	public override void NotifyActivate()
	{
	}

	public override void NotifyPutdown()
	{
	}

	/// <summary>
	/// The modifier's bonus is a fraction of HitDamage, not of baseDamage, and DamageMultiply
	/// scales the total: HitDamage 10, bonus 1 and multiplier 1 give 10 + 10 = 20. Without a
	/// modifier only the multiplier applies.
	/// </summary>
	public float getAdditionalHitDamage(float baseDamage)
	{
		float damage = baseDamage;
		if (null != this.ModifierComponent)
		{
			damage += this.ModifierComponent.GetAdditionalDamage() * this.HitDamage;
		}
		return damage * this.OwnerWeapon.Instigator.DamageMultiply;
	}

	public float CalcHitDamage(int NumHits)
	{
		// The bonus is added once for all hits: HitDamage 10, three hits and bonus 1 give 30 + 10
		// = 40 before the multiplier.
		return this.getAdditionalHitDamage(this.HitDamage * NumHits);
	}

	public float CalcHitMomentum(int NumHits)
	{
		return this.HitMomentum * NumHits;
	}

	public GameObject SpawnProjectile(Vector3 StartTrace, Vector3 AimTrace, Quaternion AimRot)
	{
		GameObject projectileObject = MonoSingleton<FactoryProjectiles>.Instance.CreateProjectile(this.ProjectileClass, StartTrace, AimRot);
		// An object without a Projectile is still returned but left unconfigured; null comes back
		// when the factory returns null.
		if (null != projectileObject && null != projectileObject.GetComponent<Projectile>())
		{
			this.ProcessProjectileFire(projectileObject, AimTrace);
		}
		return projectileObject;
	}

	protected void ProcessProjectileFire(GameObject SpawnedProjectile, Vector3 SpawnedDir)
	{
		Projectile projectile = SpawnedProjectile.GetComponent<Projectile>();
		ProjectileMoveComponent moveComponent = SpawnedProjectile.GetComponent<ProjectileMoveComponent>();
		projectile.ProjectileClass = this.ProjectileClass;
		projectile.TRACE_BULLET = this.OwnerWeapon.TRACE_BULLET;
		projectile.Instigator = this.OwnerWeapon.Instigator;
		if (null != this.OwnerWeapon.Controller)
		{
			projectile.AiTeam = this.OwnerWeapon.Controller.AiTeam;
		}
		else
		{
			// With no controller, the projectile joins the free-for-all team.
			projectile.AiTeam = GlobalConst.TEAM_FREE2ALL;
		}
		projectile.HitDamage = this.getAdditionalHitDamage(this.HitDamage);
		projectile.HitRadius = this.HitRadius;
		projectile.HitMomentum = this.HitMomentum;
		projectile.ExplosiveFactor = this.ExplosiveFactor;
		projectile.ExplosiveMomentum = this.ExplosiveMomentum;
		projectile.bShouldExplode = this.bShouldExplode;
		projectile.bShouldExplode_NotSelf = this.bShouldExplode_NotSelf;
		projectile.bShouldExplode_NotTeamed = this.bShouldExplode_NotTeamed;
		projectile.FissionNums = this.FissionNums;
		projectile.FissionAngle = this.FissionAngle;
		projectile.transform.localScale *= 1f + this.ZoomScale;
		// Any boost above base damage, from modifiers or DamageMultiply, adds another 0.3 to each
		// scale axis after the ZoomScale growth.
		if (projectile.HitDamage > this.HitDamage)
		{
			projectile.transform.localScale += Vector3.one * 0.3f;
		}
		moveComponent.IgnoreInstigatorCollisoin = this.OwnerWeapon.IgnoreInstigatorCollisoin;
		moveComponent.MaxBounceCount = this.MaxBounceCount;
		moveComponent.bShouldStick = this.bShouldStick;
		moveComponent.bShouldBounce = this.bShouldBounce;
		moveComponent.bShouldTracking = this.bShouldTracking;
		moveComponent.bShouldRubberized = this.bShouldRubberized;
		moveComponent.bOnlyBounceWorldGeometry = this.bOnlyBounceWorldGeometry;
		moveComponent.bShouldFission = this.bShouldFission;
		moveComponent.bShouldBounceFission = this.bShouldBounceFission;
		moveComponent.FissionDistance = this.FissionDistance;
		moveComponent.InitialMoveSpeed = this.InitialMoveSpeed;
		moveComponent.MaxMoveSpeed = this.MaxMoveSpeed;
		// Called after every field above is set, so the move component starts with the final
		// settings and a normalized direction.
		moveComponent.InitializeComponent(SpawnedDir.normalized, this.MaxBoundDistance);
		if (this.OwnerWeapon.IgnoreInstigatorCollisoin)
		{
			projectile.ProcessIgnoreCollisions(this.OwnerWeapon.Instigator.GetComponent<Collider>());
		}
	}
}
