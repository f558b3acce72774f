/*
 * Drives a sprite-based pawn that carries a weapon inventory, faces left or right, and reacts to
 * damage and death. Switching weapons takes two steps. SetCurrentWeapon stores the target in
 * PendingWeapon and puts the held weapon down, and changeWeapon later promotes PendingWeapon to
 * CurrWeapon, either at once or on the next FixedUpdate. Putting a weapon down adds its weight to
 * the movement speed modifier and activating one subtracts it, so the two calls must stay paired.
 * A hit pushes the pawn and a delayed action stops the push; death drops and destroys every weapon
 * before the kill is reported to GameManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////////////////////////////////
public class ACharacter : ATargetable
{
    /// <summary>
    /// These events fire after the inventory or the held weapon has already changed; for
    /// ChangedWeapon the old weapon is null when nothing was held before.
    /// </summary>
    public delegate void ENotify_WeaponUpdate(ACharacter thisPawn, Weapon thisWeapon);
    public delegate void ENotify_WeaponChanged(ACharacter thisPawn, Weapon oldWeapon, Weapon newWeapon);
    public event ENotify_WeaponUpdate       OnNotify_AddWeapon;
    public event ENotify_WeaponUpdate       OnNotify_RemoveWeapon;
    public event ENotify_WeaponChanged      OnNotify_ChangedWeapon;

    [UnityEngine.HideInInspector]
    public CharacterMoveComponent MovementComponent
    {
        get; protected set;
    }
    public Rigidbody         RigidbodyComponent
    {
        get; protected set; 
    }
    public PawnController    PController
    {
        get; protected set;
    }
    /// <summary>
    /// RotateTowards mirrors this socket in place whenever the sprite flips, so its local pose
    /// depends on the current facing.
    /// </summary>
    public Transform Socket_Weapon;
    public Transform Socket_Reloading;
    public Transform Socket_BackWeapon;

    public bool HasFaceRight
    {
        get; protected set;
    }
    [UnityEngine.HideInInspector]
    public int AvatarID = -1;
    //////////////////////////////////////////////////////////////////////////
    #region Weapon
    public List<Weapon>      AllEquipWeapon
    {
        get; protected set; 
    }
    public Weapon            CurrWeapon
    {
        get; protected set;
    }
    public Weapon            PendingWeapon
    {
        get; protected set;
    }
    #endregion
    [SerializeField]
    protected bool bShouldPickup = true;
    //////////////////////////////////////////////////////////////////////////

    #region MonoBehaviour Function
    public override void Awake()
    {
        base.Awake();

        // StopMovement, knockback and weapon weight all use MovementComponent, so it must exist on
        // the same object.
        MovementComponent = GetComponent<CharacterMoveComponent>();
        RigidbodyComponent = GetComponent<Rigidbody>();
        AllEquipWeapon = new List<Weapon>();

        bCanBeDamaged = true;
    }

    public void FixedUpdate()
    {
        // Applies any PendingWeapon once per physics step, so switches made with isImmediately
        // false take effect here.
        changeWeapon();
    }
    #endregion

    #region ATargetable Implement
    public override void Respawn()
    {
        base.Respawn();

        // Undoes the kinematic state that Died sets, so physics moves the body again.
        RigidbodyComponent.isKinematic = false;

        HasFaceRight = true;
        // Only the references are cleared here; DestroyAllWeapon empties the weapon list during
        // Died.
        CurrWeapon = null;
        PendingWeapon = null;
    }
    public override void PossessedBy(AController Control)
    {
        base.PossessedBy(Control);

        // PController is null when the controller is not a PawnController, while the base
        // Controller still holds it.
        PController = Control as PawnController;
    }
    public override void UnPossessed()
    {
        base.UnPossessed();
        PController = null;
    }
    public void StopMovement()
    {
        MovementComponent.StopMovement();
    }
    public void RotateTowards(Vector3 inDir)
    {
        // Nothing happens, HasFaceRight included, when no SpriteRenderer was found.
        if (null != BodyComponent)
        {
            // normalized inDir if its length greater than 1.0
            if (inDir.sqrMagnitude > 1.0f)
            {
                inDir = inDir.normalized;
            }
            // Get the Angle of [0, 360)
            float DeltaAngle = MathUtility.ClampAngle(MathUtility.GetAngle(inDir));
            // Need FlipX?
            bool needFlip = DeltaAngle > 0.0f && DeltaAngle <= 180.0f;
            // A flip is needed for angles in (0, 180]: 90 flips and 270 does not. The socket is
            // only touched when the flip state changes, so repeated calls with the same facing do
            // not mirror it again.
            if (needFlip != BodyComponent.flipX)
            {
                BodyComponent.flipX = needFlip;
                {
                    // Mirrors the weapon socket across the body by negating its x position and
                    // turning it 180 degrees about z, which is why AdjustAiming negates its angle
                    // while flipped.
                    Vector3 Pos = Socket_Weapon.localPosition;
                    Vector3 Rot = Socket_Weapon.localRotation.eulerAngles;
                    Rot.x *= -1.0f; // flip horizontal : -x -> x 
                    Rot.z += 180.0f; // flip vertical
                    Pos.x *= -1.0f;

                    Socket_Weapon.localPosition = Pos;
                    Socket_Weapon.localRotation = Quaternion.Euler(Rot);
                }
            }
            HasFaceRight = !BodyComponent.flipX;
        }
    }
    //////////////////////////////////////////////////////////////////////////
    protected override void notifyTakeDamage(GameObject dmgCauser, int dmgAmount, Vector3 hitLoc)
    {
        // The controller hears about the hit first, then the base class starts the red flash.
        if (null != Controller)
        {
            Controller.NotifyTakeDamage(dmgAmount, dmgCauser);
        }
        base.notifyTakeDamage(dmgCauser, dmgAmount, hitLoc);
    }
    protected override void applyHitMomentum(Vector3 hitLoc, Vector3 hitMomentum)
    {
        // Zero momentum skips both the push and the delayed stop.
        if (!hitMomentum.IsNearlyZero())
        {
            MovementComponent.ApplyVelocity(hitMomentum);
            // StopMovement is queued through doDelayAction with 0.2, so the push is ended by that
            // delayed call.
            StartCoroutine(doDelayAction(0.2f, () => {
                this.StopMovement();
            }));
        }
    }
    public override void Died(GameObject dmgCauser, Vector3 hitLoc, Vector3 hitMomentum)
    {
        // A second death call is a no-op, because base.Died clears IsAlive.
        if (IsAlive)
        {
            // The base call runs first, so the controller is told of the death before any weapon
            // is dropped.
            base.Died(dmgCauser, hitLoc, hitMomentum);

            StopMovement();
            StopFire();

            // The held weapon is put down and CurrWeapon cleared before the list is destroyed, so
            // RemoveWeapon finds no held weapon and does not switch to a next one.
            ThrowActiveWeapon();
            DestroyAllWeapon();
            {
                // dmgCauser must be non-null because GetComponent is called on it; the killer
                // controller is null when the causer has no AController.
                AController killerController = dmgCauser.GetComponent<AController>();
                MonoSingleton<GameManager>.Instance.NotifyKilled(killerController, Controller, this);
            }

            // isKinematic is set through doDelayAction with 0.2 rather than at once; Respawn turns
            // it off again.
            StartCoroutine(doDelayAction(0.2f, () => {
                RigidbodyComponent.isKinematic = true;
            }));
        }
    }
    #endregion

    public Transform GetSocket_BackWeapon()
    {
        return Socket_BackWeapon;
    }
    public Transform GetSocket_Weapon()
    {
        return Socket_Weapon;
    }
    public Transform GetSocket_ReloadingBar()
    {
        return Socket_Reloading;
    }
    public void ResetAiming()
    {
        // CurrWeapon must be non-null here; it is not checked.
        CurrWeapon.ResetAiming();
    }
    public void AdjustAiming(Transform RelativeTrans, Vector3 RelativeDir)
    {
        // Local Aim Target Direction
        Vector3 TargetDirection = RelativeTrans.right;
        // RelativeTrans.right is reversed while the sprite is flipped, so the reference direction
        // points the way the body faces.
        if (BodyComponent.flipX)
        {
            TargetDirection = TargetDirection * -1.0f;
        }
        // Get delta height angle 
        float AngleOfStart = MathUtility.GetAngle(RelativeDir, TargetDirection, RelativeTrans.up);
        if (BodyComponent.flipX)
        {
            // because of vertical rotated
            AngleOfStart = AngleOfStart * -1.0f;
        }

        // The angle passed on is relative to the mirrored socket; as in ResetAiming, CurrWeapon
        // must be set.
        CurrWeapon.AdjustAiming(AngleOfStart);
    }
    
    //////////////////////////////////////////////////////////////////////////
    #region Weapon Inventory
    public int WeaponNums
    {
        get { return AllEquipWeapon.Count; }
    }
    public Weapon FindWeaponType(string WeaponClass)
    {
        for (int i = 0, count = AllEquipWeapon.Count; i < count; i++)
        {
            // The comparison ignores case and returns the first match in list order, or null;
            // AddWeapon relies on this to keep one weapon per class.
            if (string.Compare(AllEquipWeapon[i].WeaponClass, WeaponClass, true) == 0)  return AllEquipWeapon[i];
        }
        return null;
    }
    public Weapon FindWeaponAmmoType(string AmmoClass)
    {
        for (int i = 0, count = AllEquipWeapon.Count; i < count; i++)
        {
            // Ammo classes are also compared without case here, while AddAmmoFromAmmoClass uses
            // its own exact comparison.
            if (string.Compare(AllEquipWeapon[i].WeaponAmmoClass, AmmoClass, true) == 0)    return AllEquipWeapon[i];
        }
        return null;
    }

    public bool AddAmmoFromWeaponClass(string WeaponClass, int SpecifiedAmount = 0)
    {
        Weapon foundWeapon = FindWeaponType(WeaponClass);
        if (null != foundWeapon)
        {
            // A full load is one magazine plus the initial spares, so MaxMagSize 30 with
            // InitialMagazines 2 gives 30 * 3 = 90. SpecifiedAmount 0 then adds 90, -20 adds 90 -
            // 20 = 70, and a positive value is added unchanged.
            int magSize = foundWeapon.AmmunitionComponent.MaxMagSize;
            magSize *= 1 + foundWeapon.AmmunitionComponent.InitialMagazines; // add sparer ammo
            if (0 == SpecifiedAmount)
            {
                // add max size
                SpecifiedAmount = magSize;
            }
            else if (SpecifiedAmount < 0)
            {
                // add rest size, clear to max
                SpecifiedAmount = magSize + SpecifiedAmount;
            }
            foundWeapon.AddAmmo(SpecifiedAmount);
            return true;
        }
        return false;
    }
    public bool AddAmmoFromAmmoClass(string AmmoClass, int SpecMag = 0)
    {
        int count = AllEquipWeapon.Count;
        Weapon foundWeapon = null;
        for (int i = 0; i < count; i++)
        {
            // The loop scans the whole list without breaking, so the last matching weapon wins.
            // The ammo class must match exactly, and weapons with infinite spare ammo are skipped.
            if (!AllEquipWeapon[i].HasInfiniteSpareAmmo() && (AllEquipWeapon[i].WeaponAmmoClass == AmmoClass))   
                foundWeapon = AllEquipWeapon[i];
        }
        if (null != foundWeapon)
        {
            // The ammo count from before the refill decides the switch below.
            int oldAmmoAmount = foundWeapon.AmmunitionComponent.TotalRemainingAmmoForHUD;
            int magSize = foundWeapon.AmmunitionComponent.MaxMagSize;
            // Adds one magazine plus SpecMag more: MaxMagSize 30 with SpecMag 1 adds 60.
            magSize *= 1 + SpecMag;
            foundWeapon.AddAmmo(magSize);

            // Goto the weapon what out of ammo
            if (foundWeapon.FireAmmoConsume > oldAmmoAmount && foundWeapon != CurrWeapon)
            {
                // Switches only when the weapon could not pay one shot's ammo before the refill.
                // If another weapon is held, SetCurrentWeapon leaves this one pending until the
                // next FixedUpdate.
                SetCurrentWeapon(foundWeapon);
            }
            return true;
        }
        return false;
    }
    #endregion
    public void ThrowActiveWeapon()
    {
        // With no held weapon this does nothing; a thrown weapon still stays in the list.
        if (null != CurrWeapon)
        {
            this.putdownWeapon(CurrWeapon);
            CurrWeapon = null;
        }
    }
    public void SwitchFirstWeapon()
    {
        if (0 < AllEquipWeapon.Count)
        {
            // Passes false, so the switch waits for FixedUpdate unless nothing is held, in which
            // case SetCurrentWeapon promotes the weapon directly.
            this.SwitchWeapon(AllEquipWeapon[0], false);
        }
    }
    public void SwitchWeapon(Weapon newWeapon, bool isImmediately = true)
    {
        // Choosing the held weapon does nothing; otherwise the pending weapon is set and, when
        // isImmediately is true, promoted at once.
        if (CurrWeapon != newWeapon)
        {
            this.SetCurrentWeapon(newWeapon);
            if (isImmediately)  changeWeapon();
        }
    }
    // Switch to Next Weapon
    public void SwitchNextWeapon(bool isImmediatelyFire = true)
    {
        if (0 < AllEquipWeapon.Count)
        {
            // if has pending weapon, start from that
            Weapon startWeapon = CurrWeapon;
            // Starting from PendingWeapon means repeated calls before the next FixedUpdate keep
            // stepping forward instead of picking the same weapon each time.
            if (null != PendingWeapon)
            {
                startWeapon = PendingWeapon;
            }
            Weapon foundWeapon = null;

            bool isCurrentWeapon = false;
            // Takes the entry right after startWeapon, or the first entry when nothing is held or
            // pending. For a list A, B, C with B held this gives C; with C held nothing follows,
            // and neither does anything when startWeapon is not listed, so the fallback below
            // picks A.
            foreach (var weap in AllEquipWeapon)
            {
                if (isCurrentWeapon || null == startWeapon)
                {
                    foundWeapon = weap;
                    break;
                }
                else if (weap == startWeapon)
                {
                    isCurrentWeapon = true;
                }
            }
            // Goto The First Weapon, if not found
            if (null == foundWeapon)    foundWeapon = AllEquipWeapon[0];

            // SwitchWeapon runs with its default immediate switch, so the new weapon is active
            // even when isImmediatelyFire is false. With a single weapon the search returns that
            // same weapon and nothing changes.
            this.SwitchWeapon(foundWeapon);
            if (isImmediatelyFire)
            {
                changeWeapon();
                StartFire();
            }
        }
    }
    public Weapon GetBestWeapon(bool bForceADifferentWeapon = true)
    {
        Weapon bestWeapon = null;
        if (0 < AllEquipWeapon.Count)
        {
            float WeaponRating;
            float HighestRating = -1.0f;
            
            foreach(var weap in AllEquipWeapon)
            {
                // Only weapons whose HasAnyAmmo accepts their FireAmmoConsume are rated. The first
                // candidate is always taken and later ones must rate strictly higher, so ties keep
                // the earlier weapon; the result is null when none qualifies.
                if (weap.HasAnyAmmo(weap.FireAmmoConsume))
                {
                    if (bForceADifferentWeapon && weap == CurrWeapon)   continue;
                    WeaponRating = weap.WeaponRating;
                    if (bestWeapon == null || WeaponRating > HighestRating)
                    {
                        bestWeapon = weap;
                        HighestRating = WeaponRating;
                    }
                }
            }
        }
        return bestWeapon;
    }
    public void SwitchToBestWeapon(bool bForceADifferentWeapon = true)
    {
        if (0 < AllEquipWeapon.Count)
        {
            Weapon bestWeapon = null;
            // When bForceADifferentWeapon is false and a switch is already pending, nothing is
            // chosen and the pending switch stands.
            if (bForceADifferentWeapon || null == PendingWeapon)
            {
                bestWeapon = GetBestWeapon(bForceADifferentWeapon);
                if (bestWeapon == null)
                {
                    return;
                }
                // Only reachable when the search is not forced, since a forced search skips
                // CurrWeapon; any pending switch is then cancelled so the held weapon stays.
                if (bestWeapon == CurrWeapon)
                {
                    bestWeapon = null; // don't switch if we're already using this one!
                    PendingWeapon = null;
                }
            }

            // change weapon
            if (null != bestWeapon)
            {
                SwitchWeapon(bestWeapon);
            }
        }
    }
    public void SetCurrentWeapon(Weapon desiredWeapon)
    {
        // If another weapon is held, it is only put down here and stays CurrWeapon until
        // changeWeapon runs; when nothing is held, or the same weapon is chosen, the pending
        // weapon is promoted immediately.
        PendingWeapon = desiredWeapon;
        if (null != CurrWeapon && CurrWeapon != desiredWeapon)
        {
            putdownWeapon(CurrWeapon);
        }
        else
        {
            changeWeapon();
        }
    }
    /// <summary>
    /// Adds the weapon's weight back to SpeedModifier while activeWeapon subtracts it, so each
    /// put-down must match one activation or the modifier drifts.
    /// </summary>
    protected void putdownWeapon(Weapon putWeapon)
    {
        if (null != putWeapon)
        {
            // weapon weight affect character movement
            MovementComponent.SpeedModifier += putWeapon.WeaponWeight;
            putWeapon.TryPutdown();
        }
    }
    protected void activeWeapon(Weapon actWeapon)
    {
        if (null != actWeapon)
        {
            // weapon weight affect character movement
            MovementComponent.SpeedModifier -= actWeapon.WeaponWeight;
            actWeapon.Activate();
        }
    }
    protected void changeWeapon()
    {
        if (null != PendingWeapon)
        {
            // switch weapon
            var oldWeapon = CurrWeapon;
            // The weapon is activated before CurrWeapon is reassigned, and PendingWeapon is
            // cleared so later FixedUpdate calls do nothing.
            activeWeapon(PendingWeapon);
            CurrWeapon = PendingWeapon;
            PendingWeapon = null;

            // notify weapon changed
            if (null != OnNotify_ChangedWeapon)
            {
                // oldWeapon is null for the first weapon added or after ThrowActiveWeapon.
                OnNotify_ChangedWeapon(this, oldWeapon, CurrWeapon);
            }
        }
    }
    //////////////////////////////////////////////////////////////////////////
    public bool HasWeapon(Weapon thisWeapon)
    {
        // True only when this exact instance is listed; the class lookup then always finds at
        // least this weapon.
        if (null != thisWeapon && (0 <= AllEquipWeapon.IndexOf(thisWeapon)))
        {
            return (null != FindWeaponType(thisWeapon.WeaponClass));
        }
        return false;
    }
    public bool AddWeapon(Weapon thisWeapon)
    {
        // Rejects null, an instance already listed, and any weapon whose class, compared without
        // case, is already carried; each of these returns false.
        if (null != thisWeapon && (0 > AllEquipWeapon.IndexOf(thisWeapon)))
        {
            var existsWpn = FindWeaponType(thisWeapon.WeaponClass);
            if (null == existsWpn)
            {
                AllEquipWeapon.Add(thisWeapon);

                thisWeapon.PossessedBy(this, false);
                if (null != OnNotify_AddWeapon)
                {
                    OnNotify_AddWeapon(this, thisWeapon);
                }
                if (null == CurrWeapon)
                {
                    // With nothing held, SetCurrentWeapon promotes this weapon at once, so the
                    // first weapon added is activated immediately.
                    SetCurrentWeapon(thisWeapon);
                }
                return true;
            }
        }
        return false;
    }
    public void RemoveWeapon(Weapon thisWeapon)
    {
        if (0 <= AllEquipWeapon.IndexOf(thisWeapon))
        {
            // The held weapon is switched away before it is removed, so CurrWeapon never points at
            // a removed weapon. A lone weapon switches to itself, so it is put down instead.
            if (thisWeapon == CurrWeapon)
            {
                this.SwitchNextWeapon(false);
                this.changeWeapon();
                if (thisWeapon == CurrWeapon) this.ThrowActiveWeapon();
            }
            // The weapon is removed only after the switch, so SwitchNextWeapon can still find its
            // position in the list.
            AllEquipWeapon.Remove(thisWeapon);
            if (null != OnNotify_RemoveWeapon)
            {
                OnNotify_RemoveWeapon(this, thisWeapon);
            }
            // UnPossessed runs last, after listeners have seen the removal.
            thisWeapon.UnPossessed();
        }
    }
    public void PutdownAllWeapon()
    {
        // Calls TryPutdown on every weapon but leaves CurrWeapon, PendingWeapon and the speed
        // modifier as they are.
        foreach (var wpn in AllEquipWeapon)
        {
            wpn.TryPutdown();
        }
    }
    public void DestroyAllWeapon()
    {
        // Each RemoveWeapon call drops index 0, so the loop walks the list until it is empty,
        // resetting each weapon and handing it to the FactoryWeapons singleton.
        while (0 < AllEquipWeapon.Count)
        {
            var wpn = AllEquipWeapon[0];
            if (null != wpn)
            {
                this.RemoveWeapon(wpn);
                wpn.ResetComponent();
                MonoSingleton<FactoryWeapons>.Instance.DestroyWeapon(wpn);
            }
        }
        // Ends with an empty list and no held or pending weapon.
        AllEquipWeapon.Clear();
        CurrWeapon = null;
        PendingWeapon = null;
    }
    //////////////////////////////////////////////////////////////////////////
    public virtual void StartFire()
    {
        // Fire requests are ignored while dead or unarmed.
        if (IsAlive)
        {
            if (null != CurrWeapon) CurrWeapon.StartFire();
        }
    }
    public virtual void StopFire()
    {
        if (IsAlive)
        {
            if (null != CurrWeapon) CurrWeapon.StopFire();
        }
    }
    public bool IsFiring
    {
        get
        {
            if (!IsAlive || CurrWeapon == null)
            {
                return false;
            }
            return CurrWeapon.IsFiring;
        }
    }
    public bool IsReloading
    {
        get
        {
            if (!IsAlive || null == CurrWeapon)
            {
                return false;
            }
            return CurrWeapon.IsReloading;
        }
    }
    //////////////////////////////////////////////////////////////////////////
    public void OnTriggerEnter(Collider collider)
    {
        var pickup = collider.GetComponent<DroppedPickup>();
        // Any collider entering the trigger that carries a DroppedPickup gives its pickup to this
        // character, unless bShouldPickup is false.
        if (null != pickup && bShouldPickup)
        {
            pickup.GiveTo(this);
        }
    }

}//!< ACharacter
