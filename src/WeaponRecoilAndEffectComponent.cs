/*
 * Plays muzzle flashes and recoil for its weapon each time the weapon reports a shot.
 * NotifyActivate subscribes two handlers to OnNotify_Fired and NotifyPutdown removes them, so the
 * calls belong in pairs. Each shot starts timed coroutines through doDelayAction that roll and
 * kick the weapon and then restore it, and can push the owning character back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponRecoilAndEffectComponent : WeaponComponent
{
	public ParticleSystem[] MuzzlePars;

	public SpriteRenderer[] MuzzleFlash;

	public float MuzzleFlashDuration = 0.3f;

	public Vector3 RecoilOffset = Vector3.zero;

	public float RecoilDuration = 1f;

	public bool NeedAdjustRecoil;

	public float RecoilRoll;

	public bool NeedInstigatorRecoil;

	public Vector2 Instigator_RecoilOffset;

	public float Instigator_RecoilDuration;

	public WeaponRecoilAndEffectComponent()
	{
	}

	/// <summary>
	/// A zero flash duration falls back to half the weapon's fire interval: an interval of 0.2
	/// gives 0.1.
	/// </summary>
	public override void InitializeComponent()
	{
		if (this.MuzzleFlashDuration == 0f)
		{
			this.MuzzleFlashDuration = this.OwnerWeapon.FireInterval * 0.5f;
		}
	}

	public override void ResetComponent()
	{
	}

	public override void NotifyActivate()
	{
		this.OwnerWeapon.OnNotify_Fired += new Weapon.ENotify_Fire(this.Notify_PlayFireEffects);
		this.OwnerWeapon.OnNotify_Fired += new Weapon.ENotify_Fire(this.Notify_ApplyWeaponRecoil);
	}

	public override void NotifyPutdown()
	{
		// Removal works with fresh delegates because delegates compare equal by target and method.
		this.OwnerWeapon.OnNotify_Fired -= new Weapon.ENotify_Fire(this.Notify_ApplyWeaponRecoil);
		this.OwnerWeapon.OnNotify_Fired -= new Weapon.ENotify_Fire(this.Notify_PlayFireEffects);
		SpriteRenderer[] muzzleFlash = this.MuzzleFlash;
		for (int i = 0; i < muzzleFlash.Length; i++)
		{
			muzzleFlash[i].gameObject.SetActive(false);
		}
		// The flashes are hidden and the weapon is set back to rest (origin, level) because stopping
		// coroutines skips their end actions; the owner's recoil stop runs on the owner.
		base.transform.localPosition = Vector3.zero;
		this.OwnerWeapon.ResetAiming();
		base.StopAllCoroutines();
	}

	protected void Notify_ApplyWeaponRecoil(Weapon thisWeapon)
	{
		if (this.NeedAdjustRecoil)
		{
			this.doApplyWeaponRecoil();
		}
		if (this.NeedInstigatorRecoil)
		{
			this.doApplyOwnerRecoil();
		}
	}

	protected void doApplyWeaponRecoil()
	{
		// The roll is random within ±RecoilRoll/2, so RecoilRoll 10 gives -5 to 5 degrees, undone
		// after RecoilDuration.
		float BaseRoll = (Random.Range(0f, 1f) - 0.5f) * this.RecoilRoll;
		base.StartCoroutine(this.doDelayAction(this.RecoilDuration, delegate
		{
			base.transform.Rotate(0f, 0f, BaseRoll, Space.Self);
		}, delegate
		{
			base.transform.Rotate(0f, 0f, -BaseRoll, Space.Self);
		}));
		if (0f < this.RecoilOffset.SizeSquared2D())
		{
			base.StartCoroutine(this.doApplyRecoilOffset(this.RecoilOffset));
			base.StartCoroutine(this.doApplyCorrectRecoilOffset(-this.RecoilOffset, this.RecoilDuration));
		}
	}

	protected IEnumerator doApplyRecoilOffset(Vector3 deltaPos)
	{
		// Five self-space steps move the weapon by 5 × RecoilOffset over about 0.05 seconds.
		for (int i = 0; i < 5; i++)
		{
			base.transform.Translate(deltaPos);
			yield return new WaitForSeconds(0.01f);
		}
	}

	protected IEnumerator doApplyCorrectRecoilOffset(Vector3 deltaPos, float deltaTime)
	{
		yield return new WaitForSeconds(deltaTime);
		for (int i = 0; i < 5; i++)
		{
			base.transform.Translate(deltaPos);
			yield return new WaitForSeconds(0.01f);
		}
		// The snap to the origin clears drift left by overlapping shots whose kicks and returns
		// interleave.
		base.transform.localPosition = Vector3.zero;
	}

	protected void doApplyOwnerRecoil()
	{
		if (null != this.OwnerWeapon.Instigator)
		{
			ACharacter ownerCharacter = this.OwnerWeapon.Instigator as ACharacter;
			if (null != ownerCharacter)
			{
				// Only the size of Instigator_RecoilOffset is used, pushed along the weapon's
				// negative right axis: an offset of (3, 4) gives speed 5.
				ownerCharacter.MovementComponent.ApplyVelocity(base.transform.right * -1f * this.Instigator_RecoilOffset.magnitude);
				ownerCharacter.StartCoroutine(this.doDelayAction(this.Instigator_RecoilDuration, delegate
				{
					ownerCharacter.MovementComponent.StopMovement();
				}));
			}
		}
	}

	protected void Notify_PlayFireEffects(Weapon thisWeapon)
	{
		this.PlayMuzzleFlashEffect(this.MuzzleFlashDuration);
	}

	public void PlayMuzzleFlashEffect(float MuzzleLightDuration = 0.2f)
	{
		for (int i = 0; i < this.MuzzleFlash.Length; i++)
		{
			// The per-iteration copy gives each closure its own flash; capturing i would let every
			// closure see the loop's final value.
			SpriteRenderer flash = this.MuzzleFlash[i];
			base.StartCoroutine(this.doDelayAction(MuzzleLightDuration, delegate
			{
				flash.gameObject.SetActive(true);
			}, delegate
			{
				flash.gameObject.SetActive(false);
			}));
		}
	}
}
