using UnityEngine;

/// <summary>
/// Holds the projectile stats and copies them onto each projectile it spawns.
/// </summary>
public class WeaponProjectileComponent : WeaponComponent
{
	protected WeaponModifierComponent ModifierComponent;

	public GameObject ProjectileClass;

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

	public float ExplosiveMomentum = 2000f;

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
	/// The bonus is the modifier's fraction times HitDamage, not times baseDamage. With HitDamage
	/// 10, a bonus of 0.5 and 3 hits: 30 + 5 = 35. That sum is then multiplied by the instigator's
	/// DamageMultiply.
	/// </summary>
	public float getAdditionalHitDamage(float baseDamage)
	{
		float num = baseDamage;
		if (null != this.ModifierComponent)
		{
			num += this.ModifierComponent.GetAdditionalDamage() * this.HitDamage;
		}
		return num * this.OwnerWeapon.Instigator.DamageMultiply;
	}

	public float CalcHitDamage(int NumHits)
	{
		return this.getAdditionalHitDamage(this.HitDamage * (float)NumHits);
	}

	public float CalcHitMomentum(int NumHits)
	{
		return this.HitMomentum * (float)NumHits;
	}

	public GameObject SpawnProjectile(Vector3 StartTrace, Vector3 AimTrace, Quaternion AimRot)
	{
		// An object without a Projectile component is returned unconfigured.
		GameObject gameObject = MonoSingleton<FactoryProjectiles>.Instance.CreateProjectile(this.ProjectileClass, StartTrace, AimRot);
		if (null != gameObject && null != gameObject.GetComponent<Projectile>())
		{
			this.ProcessProjectileFire(gameObject, AimTrace);
		}
		return gameObject;
	}

	protected void ProcessProjectileFire(GameObject SpawnedProjectile, Vector3 SpawnedDir)
	{
		Projectile component = SpawnedProjectile.GetComponent<Projectile>();
		ProjectileMoveComponent component2 = SpawnedProjectile.GetComponent<ProjectileMoveComponent>();
		component.ProjectileClass = this.ProjectileClass;
		component.TRACE_BULLET = this.OwnerWeapon.TRACE_BULLET;
		component.Instigator = this.OwnerWeapon.Instigator;
		if (null != this.OwnerWeapon.Controller)
		{
			component.AiTeam = this.OwnerWeapon.Controller.AiTeam;
		}
		else
		{
			component.AiTeam = -1;
		}
		// Worked out at spawn time, so first-shot and last-shot bonuses follow AmmoUsedCount at
		// that moment.
		component.HitDamage = this.getAdditionalHitDamage(this.HitDamage);
		component.HitRadius = this.HitRadius;
		component.HitMomentum = this.HitMomentum;
		component.ExplosiveFactor = this.ExplosiveFactor;
		component.ExplosiveMomentum = this.ExplosiveMomentum;
		component.bShouldExplode = this.bShouldExplode;
		component.bShouldExplode_NotSelf = this.bShouldExplode_NotSelf;
		component.bShouldExplode_NotTeamed = this.bShouldExplode_NotTeamed;
		component.FissionNums = this.FissionNums;
		component.FissionAngle = this.FissionAngle;
		// This multiplies the prefab's own scale: ZoomScale 0.1 gives 1.1x. Any damage above the
		// base HitDamage adds 0.3 per axis on top.
		component.transform.localScale *= 1f + this.ZoomScale;
		if (component.HitDamage > this.HitDamage)
		{
			component.transform.localScale += Vector3.one * 0.3f;
		}
		component2.IgnoreInstigatorCollisoin = this.OwnerWeapon.IgnoreInstigatorCollisoin;
		component2.MaxBounceCount = this.MaxBounceCount;
		component2.bShouldStick = this.bShouldStick;
		component2.bShouldBounce = this.bShouldBounce;
		component2.bShouldTracking = this.bShouldTracking;
		component2.bShouldRubberized = this.bShouldRubberized;
		component2.bOnlyBounceWorldGeometry = this.bOnlyBounceWorldGeometry;
		component2.bShouldFission = this.bShouldFission;
		component2.bShouldBounceFission = this.bShouldBounceFission;
		component2.FissionDistance = this.FissionDistance;
		component2.InitialMoveSpeed = this.InitialMoveSpeed;
		component2.MaxMoveSpeed = this.MaxMoveSpeed;
		// Runs after every move setting is assigned, so all settings are in place when it is
		// called.
		component2.InitializeComponent(SpawnedDir.normalized, this.MaxBoundDistance);
		if (this.OwnerWeapon.IgnoreInstigatorCollisoin)
		{
			component.ProcessIgnoreCollisions(this.OwnerWeapon.Instigator.GetComponent<Collider>());
		}
	}
}
