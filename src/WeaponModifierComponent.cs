/*
 * Applies stacking upgrades, keyed by EWEAPON_BULLETS, to the fire, ammo and projectile components
 * on the same GameObject. InitializeComponent finds those components, snapshots their starting
 * values into allBackValue and clears the stacks in allCachedValue. ModifyBullet then either edits
 * sibling fields directly, often by a share of the snapshot so repeated picks add equal amounts,
 * or raises a stack kept here. GetAdditionalDamage and GetAdditionalMultiTapCount turn stacks into
 * per-shot bonuses, and kills feed the metronome bonus.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponModifierComponent : WeaponComponent
{
	protected WeaponFire_Firearms FireComponent;

	protected WeaponAmmunitionComponent AmmoComponent;

	protected WeaponProjectileComponent ProjectileComponent;

	protected WeaponRecoilAndEffectComponent RecoilAndEffectComponent;

	protected int currPelletNums;

	protected float currPelletOffset;

	protected float metronomeValue;

	/// <summary>
	/// Both arrays are indexed by casting an enum (EWEAPON_ATTRIB for backups, EWEAPON_BULLETS for
	/// stacks), so each enum must stay below 100 values.
	/// </summary>
	protected float[] allBackValue = new float[100];

	protected float[] allCachedValue = new float[100];

	protected float[] allFlashBackValue = new float[100];

	public WeaponModifierComponent()
	{
	}

	/// <summary>
	/// The component lookups must come first, because allValueBackups reads them.
	/// </summary>
	public override void InitializeComponent()
	{
		this.FireComponent = base.GetComponent<WeaponFire_Firearms>();
		this.AmmoComponent = base.GetComponent<WeaponAmmunitionComponent>();
		this.ProjectileComponent = base.GetComponent<WeaponProjectileComponent>();
		this.RecoilAndEffectComponent = base.GetComponent<WeaponRecoilAndEffectComponent>();
		this.allValueBackups();
		this.allValueCache();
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

	public void NotifyPawnKilled()
	{
		// Only a positive METRONOME value counts. metronomeValue grows with every kill until
		// allValueCache sets it back to zero.
		if (0f < this.allCachedValue[(int)EWEAPON_BULLETS.METRONOME])
		{
			this.metronomeValue += this.allCachedValue[(int)EWEAPON_BULLETS.METRONOME];
		}
	}

	public float GetAdditionalDamage()
	{
		float bonus = 0f;
		// If the ammo used equals one shot's consumption, ALPHA applies. If the whole magazine
		// is used, OMEGA applies instead. The result is a fraction of HitDamage: 0.5 adds half
		// the base damage.
		if (this.OwnerWeapon.FireAmmoConsume == this.AmmoComponent.AmmoUsedCount)
		{
			bonus += this.allCachedValue[(int)EWEAPON_BULLETS.ALPHA];
		}
		else if (this.AmmoComponent.MaxMagSize == this.AmmoComponent.AmmoUsedCount)
		{
			bonus += this.allCachedValue[(int)EWEAPON_BULLETS.OMEGA];
		}
		// The metronome bonus is added on every shot whether or not ALPHA or OMEGA applied; when
		// one shot uses the whole magazine, only ALPHA counts.
		bonus += this.metronomeValue;
		return bonus;
	}

	public int GetAdditionalMultiTapCount()
	{
		// Each roll is 0 to 1, so a 0.12 stack triggers about 12% of the time. The triple tap is
		// tested first and wins.
		if (Random.Range(0f, 1f) < this.allCachedValue[(int)EWEAPON_BULLETS.TRIPLETAP])
		{
			return 3;
		}
		// This roll runs only when triple tap missed: stacks of 0.12 each give two taps about 0.88
		// × 0.12 ≈ 10.6% of the time. 0 means no extra shots.
		if (Random.Range(0f, 1f) < this.allCachedValue[(int)EWEAPON_BULLETS.TWOTAP])
		{
			return 2;
		}
		return 0;
	}

	public void ModifyBullet(EWEAPON_BULLETS bulletType)
	{
		switch (bulletType)
		{
		case EWEAPON_BULLETS.INTERVAL:
			this.FireComponent.MaxFireInterval -= 0.03f;
			break;
		case EWEAPON_BULLETS.ACCURACYS:
			// Each pick removes 15% of the starting spread, not of the current one, so three picks
			// leave 55% of it.
			this.FireComponent.FireSpreed -= this.allBackValue[(int)EWEAPON_ATTRIB.FIRE_ACCURACYS] * 0.15f;
			break;
		case EWEAPON_BULLETS.RANGE:
			this.FireComponent.MaxFireRange++;
			break;
		case EWEAPON_BULLETS.HEAVY:
			// HEAVY trades 20% of starting speed and max speed for +100% of starting damage and a
			// larger projectile.
			this.ProjectileComponent.InitialMoveSpeed -= this.allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED] * 0.2f;
			this.ProjectileComponent.MaxMoveSpeed -= this.allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_MAXSPEED] * 0.2f;
			this.ProjectileComponent.HitDamage += this.allBackValue[(int)EWEAPON_ATTRIB.HIT_DAMAGE];
			this.ProjectileComponent.ZoomScale += 0.1f;
			break;
		case EWEAPON_BULLETS.MULTIPLIER:
			// From zero the first pick jumps straight to 2 without extra ammo; later picks add 1
			// and cost one more round on each even count, so 2→3 costs nothing and 3→4 costs 1.
			// Consumption never exceeds the magazine.
			if (this.FireComponent.FireMultipleCount == 0)
			{
				this.FireComponent.FireMultipleCount = 2;
			}
			else
			{
				this.FireComponent.FireMultipleCount++;
				this.FireComponent.FireAmmoConsume += (this.FireComponent.FireMultipleCount % 2 == 0) ? 1 : 0;
				this.FireComponent.FireAmmoConsume = Mathf.Min(this.FireComponent.FireAmmoConsume, this.AmmoComponent.MaxMagSize);
			}
			break;
		case EWEAPON_BULLETS.TWOTAP:
		case EWEAPON_BULLETS.TRIPLETAP:
			// Stacks by 0.12 and caps at 1, so the ninth pick reaches certainty (8 × 0.12 = 0.96).
			this.allCachedValue[(int)bulletType] = Mathf.Min(this.allCachedValue[(int)bulletType] + 0.12f, 1f);
			break;
		case EWEAPON_BULLETS.STRONGERS:
			this.ProjectileComponent.HitDamage += this.allBackValue[(int)EWEAPON_ATTRIB.HIT_DAMAGE] * 0.3f;
			this.ProjectileComponent.ZoomScale += 0.03f;
			break;
		case EWEAPON_BULLETS.ROCKET_POWERED:
			this.ProjectileComponent.InitialMoveSpeed += this.allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED] * 0.15f;
			this.ProjectileComponent.MaxMoveSpeed += this.allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_MAXSPEED] * 0.15f;
			break;
		case EWEAPON_BULLETS.HOMING:
			// Only the first pick has an effect; HOMING and EXPLODE both set HitRadius to 3.
			if (!this.ProjectileComponent.bShouldTracking)
			{
				this.ProjectileComponent.bShouldTracking = true;
				this.ProjectileComponent.HitRadius = 3f;
			}
			break;
		case EWEAPON_BULLETS.BOUNCY:
			// The first pick allows one bounce and each later pick adds one more; THROUGH follows
			// the same rule for pass-throughs.
			if (!this.ProjectileComponent.bShouldBounce)
			{
				this.ProjectileComponent.bShouldBounce = true;
				this.ProjectileComponent.MaxBounceCount = 1;
			}
			else
			{
				this.ProjectileComponent.MaxBounceCount++;
			}
			break;
		case EWEAPON_BULLETS.THROUGH:
			if (!this.ProjectileComponent.bShouldThrough)
			{
				this.ProjectileComponent.bShouldThrough = true;
				this.ProjectileComponent.MaxThroughCount = 1;
			}
			else
			{
				this.ProjectileComponent.MaxThroughCount++;
			}
			break;
		case EWEAPON_BULLETS.EXPLODE:
			if (!this.ProjectileComponent.bShouldExplode)
			{
				this.ProjectileComponent.bShouldExplode = true;
				this.ProjectileComponent.HitRadius = 3f;
			}
			break;
		case EWEAPON_BULLETS.KICKBACK:
			this.ProjectileComponent.HitMomentum += 0.5f;
			break;
		case EWEAPON_BULLETS.PELLET_SHOT:
			this.modifyPelletShot();
			break;
		case EWEAPON_BULLETS.PEOPLE_HIT_BOUNCE:
			if (this.ProjectileComponent.bOnlyBounceWorldGeometry)
			{
				this.ProjectileComponent.bOnlyBounceWorldGeometry = false;
			}
			break;
		case EWEAPON_BULLETS.ALPHA:
		case EWEAPON_BULLETS.OMEGA:
			// Unbounded: each pick adds 1, another full HitDamage when its condition in
			// GetAdditionalDamage is met.
			this.allCachedValue[(int)bulletType] += 1f;
			break;
		case EWEAPON_BULLETS.METRONOME:
			// Capped at 1, reached after 20 picks; the stack is what each kill adds to
			// metronomeValue.
			this.allCachedValue[(int)bulletType] = Mathf.Min(this.allCachedValue[(int)bulletType] + 0.05f, 1f);
			break;
		case EWEAPON_BULLETS.ANGRY:
			if (!this.ProjectileComponent.bShouldBounceFission)
			{
				this.ProjectileComponent.bShouldBounceFission = true;
				this.ProjectileComponent.FissionAngle = 0.3f;
				this.ProjectileComponent.FissionNums = 2;
			}
			else
			{
				this.ProjectileComponent.FissionNums += 2;
				this.ProjectileComponent.FissionAngle = 0.3f;
			}
			this.ProjectileComponent.FissionNums = Mathf.Min(this.ProjectileComponent.FissionNums, 8);
			break;
		case EWEAPON_BULLETS.SCATTERSHOT:
			if (!this.ProjectileComponent.bShouldFission)
			{
				this.ProjectileComponent.bShouldFission = true;
				this.ProjectileComponent.FissionDistance = 3f;
				this.ProjectileComponent.FissionAngle = 0.3f;
				this.ProjectileComponent.FissionNums = 2;
			}
			else
			{
				// Later picks split sooner, with distance going 3, 2.4, 1.8 and so on, and
				// fragment counts going 2, 4, 6, 8; distance never exceeds MaxFireRange.
				this.ProjectileComponent.FissionDistance -= 0.6f;
				this.ProjectileComponent.FissionNums += 2;
			}
			this.ProjectileComponent.FissionNums = Mathf.Min(this.ProjectileComponent.FissionNums, 8);
			this.ProjectileComponent.FissionDistance = Mathf.Min(this.ProjectileComponent.FissionDistance, this.FireComponent.MaxFireRange);
			break;
		}
	}

	public void BackValue()
	{
	}

	public void RestoreValue()
	{
	}

	/// <summary>
	/// The first pick turns on pellet fire with offsets 0 and ±0.1; each later pick adds an outer
	/// pair 0.1 wider, so two picks give five pellets. Every pick costs one more round per shot,
	/// capped at the magazine size. If the weapon already fired pellets, the first pick appends
	/// ±0.1 to its existing offsets.
	/// </summary>
	protected void modifyPelletShot()
	{
		bool isNewFan = false;
		if (!this.FireComponent.IsPelletFire)
		{
			this.FireComponent.IsPelletFire = true;
			isNewFan = true;
		}
		if (this.FireComponent.IsPelletFire)
		{
			if (isNewFan)
			{
				this.FireComponent.PelletOffset = new List<Vector3>();
				this.FireComponent.PelletOffset.Add(Vector3.zero);
				this.FireComponent.PelletOffset.Add(new Vector3(-0.1f, 0f, 0f));
				this.FireComponent.PelletOffset.Add(new Vector3(0.1f, 0f, 0f));
				this.currPelletOffset = 0.1f;
			}
			else
			{
				this.FireComponent.PelletOffset.Add(new Vector3(-(this.currPelletOffset + 0.1f), 0f, 0f));
				this.FireComponent.PelletOffset.Add(new Vector3(this.currPelletOffset + 0.1f, 0f, 0f));
				this.currPelletOffset += 0.1f;
			}
			this.currPelletNums++;
			this.FireComponent.FireAmmoConsume++;
			this.FireComponent.FireAmmoConsume = Mathf.Min(this.FireComponent.FireAmmoConsume, this.AmmoComponent.MaxMagSize);
		}
	}

	/// <summary>
	/// Clears only the stacks, metronome bonus and pellet counters; fields already changed on
	/// sibling components keep their values.
	/// </summary>
	protected void allValueCache()
	{
		this.allCachedValue = new float[100];
		for (int i = 0; i < this.allCachedValue.Length; i++)
		{
			this.allCachedValue[i] = 0f;
		}
		this.currPelletNums = 0;
		this.currPelletOffset = 0f;
		this.metronomeValue = 0f;
	}

	/// <summary>
	/// Every percentage upgrade in ModifyBullet is measured against these values, so they must be
	/// taken before any upgrade.
	/// </summary>
	protected void allValueBackups()
	{
		this.allBackValue = new float[100];
		this.allBackValue[(int)EWEAPON_ATTRIB.HIT_DAMAGE] = this.ProjectileComponent.HitDamage;
		this.allBackValue[(int)EWEAPON_ATTRIB.ZOOM_SCALE] = this.ProjectileComponent.ZoomScale;
		this.allBackValue[(int)EWEAPON_ATTRIB.FIRE_RANGE] = this.FireComponent.MaxFireRange;
		this.allBackValue[(int)EWEAPON_ATTRIB.FIRE_INTERVAL] = this.FireComponent.MaxFireInterval;
		this.allBackValue[(int)EWEAPON_ATTRIB.FIRE_ACCURACYS] = this.FireComponent.FireSpreed;
		this.allBackValue[(int)EWEAPON_ATTRIB.FIRE_AMMO_CONSUME] = this.FireComponent.FireAmmoConsume;
		this.allBackValue[(int)EWEAPON_ATTRIB.FIRE_MULTIPLE_COUNT] = this.FireComponent.FireMultipleCount;
		this.allBackValue[(int)EWEAPON_ATTRIB.MAGAZINE_RELOAD_SPEED] = this.AmmoComponent.ReloadTime;
		this.allBackValue[(int)EWEAPON_ATTRIB.MAGAZINE_SIZE] = this.AmmoComponent.MaxMagSize;
		this.allBackValue[(int)EWEAPON_ATTRIB.MAGAZINE_SPARE_SIZE] = this.AmmoComponent.MaxSpareAmmo;
		this.allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_SPEED] = this.ProjectileComponent.InitialMoveSpeed;
		this.allBackValue[(int)EWEAPON_ATTRIB.PROJECTILE_MAXSPEED] = this.ProjectileComponent.MaxMoveSpeed;
	}
}
