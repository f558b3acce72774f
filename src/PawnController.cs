/*
 * Drives the ACharacter it possesses: movement goes to the CharacterMoveComponent on this object,
 * while rotation, firing, aiming and weapon changes go to the pawn. Possess must set ControllPawn
 * before most calls, as only the firing, weapon-switch, status and bullet methods check it for
 * null. The CanStep methods test a spot beside, ahead or behind using the pawn's collision radius.
 * The aiming methods turn a world position into a flat direction for the pawn's weapon.
 */
using UnityEngine;

public class PawnController : AController
{
    #region FIELDS
    [HideInInspector]
    public CharacterMoveComponent MovementComponent;
    #endregion
    #region PROPERTIES
    public ACharacter ControllPawn { get; protected set; }
    public bool IsAutoAiming { get; protected set; }
    public bool IsFiring { get { return null != ControllPawn && ControllPawn.IsFiring; } }
    public bool IsReloading { get { return null != ControllPawn && ControllPawn.IsReloading; } }
    #endregion
    public override void Awake()
    {
        base.Awake();
        MovementComponent = GetComponent<CharacterMoveComponent>();
        IsAutoAiming = true;
        IsLocalControll = false;
    }
    public override void Possess(ATargetable inTarget)
    {
        base.Possess(inTarget);
        if (null != inTarget)
        {
            ACharacter theTarget = inTarget as ACharacter;
            // A target that is not an ACharacter leaves ControllPawn as it was.
            if (null != theTarget)
            {
                ControllPawn = theTarget;
            }
        }
    }
    public override void Respawn()
    {
        base.Respawn();
        ControllPawn.Respawn();
        // Respawning turns auto aiming back on, as in Awake.
        IsAutoAiming = true;
    }
    public virtual void RotateTowards(Vector3 inDir)
    {
        if (ControllPawn.IsAlive)
        {
            // Only the rotation is normalized; MoveTowards passes its vector to the movement
            // component unchanged.
            ControllPawn.RotateTowards(inDir.normalized);
        }
    }
    public virtual void MoveTowards(Vector3 inDir)
    {
        if (ControllPawn.IsAlive)
        {
            MovementComponent.MoveTowards(inDir);
        }
    }
    public virtual void StopMovement()
    {
        ControllPawn.StopMovement();
    }
    public bool CanWalkTo(Vector3 pos, float radius, bool isAllObs)
    {
        return CanWalkBetween(this.Location, pos, radius, isAllObs);
    }
    public bool CanWalkBetween(Vector3 from, Vector3 to, float radius, bool isAllObs)
    {
        return !MovementComponent.IsPathObstructed(from, to, radius, isAllObs);
    }
    public bool CanStepLeft(ref Vector3 PositionOfStep, float stepDist = 0)
    {
        float radius = 0, halfHeight = 0;
        ControllPawn.GetCollisionCylinder(out radius, out halfHeight);
        Vector3 shift = this.cachedTransform.right;
        float distance = radius * 2f;
        // The step spot lies two collision radii plus stepDist to the left of this object's
        // transform; with radius 0.5 and stepDist 1 that is 2 units. PositionOfStep is written
        // even when the spot is blocked, and the check counts all obstacles.
        PositionOfStep = this.Location - shift * distance - shift * stepDist;
        return CanWalkTo(PositionOfStep, radius, true);
    }
    public bool CanStepRight(ref Vector3 PositionOfStep, float stepDist = 0)
    {
        float radius = 0, halfHeight = 0;
        ControllPawn.GetCollisionCylinder(out radius, out halfHeight);
        Vector3 shift = this.cachedTransform.right;
        float distance = radius * 2f;
        PositionOfStep = this.Location + shift * distance + shift * stepDist;
        return CanWalkTo(PositionOfStep, radius, true);
    }
    public bool CanStepForward(ref Vector3 PositionOfStep, float stepDist = 0)
    {
        float radius = 0, halfHeight = 0;
        ControllPawn.GetCollisionCylinder(out radius, out halfHeight);
        Vector3 shift = this.cachedTransform.forward;
        float distance = radius * 2f;
        PositionOfStep = this.Location + shift * distance + shift * stepDist;
        return CanWalkTo(PositionOfStep, radius, true);
    }
    public bool CanStepBack(ref Vector3 PositionOfStep, float stepDist = 0)
    {
        float radius = 0, halfHeight = 0;
        ControllPawn.GetCollisionCylinder(out radius, out halfHeight);
        Vector3 shift = this.cachedTransform.forward;
        float distance = radius * 2f;
        PositionOfStep = this.Location - shift * distance - shift * stepDist;
        return CanWalkTo(PositionOfStep, radius, true);
    }
    public void StartFire()
    {
        if (null != ControllPawn)
            ControllPawn.StartFire();
    }
    public void StopFire()
    {
        if (null != ControllPawn)
            ControllPawn.StopFire();
    }
    public void SwitchNextWeapon()
    {
        if (null != ControllPawn)
            ControllPawn.SwitchNextWeapon(false);
    }
    public void SetAutoAiming(bool isAiming)
    {
        IsAutoAiming = isAiming;
    }
    public virtual void SetWeaponAiming(Vector3 AimingDir, bool isUpdateSelf = true)
    {
        if(isUpdateSelf)
            RotateTowards(AimingDir);
        ControllPawn.AdjustAiming(cachedTransform, AimingDir);
    }
    public void AdjustWeaponAiming(Vector3 AimingPos, bool isUpdateSelf = true)
    {
        Weapon thisWeapon = ControllPawn.CurrWeapon;
        if(null == thisWeapon)
        {
            return;
        }
        // A zero 2D aiming position counts as no target and resets aiming, so a target exactly at
        // the world origin in 2D is treated the same way.
        if (Vector3Extensions.SizeSquared2D(AimingPos) == 0.0f)
        {
            ControllPawn.ResetAiming();
        }
        else
        {
            Vector3 AimingDir = AimingPos - Location;
            // The height difference is dropped so the pawn and weapon aim level.
            AimingDir.y = 0f;
            SetWeaponAiming(AimingDir, isUpdateSelf);
        }
    }
    public override void NotifyPawnKilled(AController dmgKilled)
    {
        base.NotifyPawnKilled(dmgKilled);

        // Only acts when this controller was the victim's last killer and its pawn holds a weapon;
        // that weapon's modifier component is then told of the kill.
        if (null != dmgKilled && dmgKilled.LastKiller == this && null != ControllPawn.CurrWeapon)
        {
            ControllPawn.CurrWeapon.ModifierComponent.NotifyPawnKilled();
        }
    }
    public float CalculateTimeToReachPosition(Vector3 pos)
    {
        return Vector3Extensions.Size2D(this.Location - pos)/ this.MovementComponent.ModifiedMaxSpeed;
    }
    public void ModifyWeaponBullet(int eWB)
    {
        if (null != ControllPawn && null != ControllPawn.CurrWeapon)
        {
            Weapon thisWeapon = ControllPawn.CurrWeapon;
            WeaponModifierComponent modifiedComp = thisWeapon.GetComponent<WeaponModifierComponent>();
            if (null != modifiedComp)
            {
                // Nothing happens when there is no pawn, no current weapon or no
                // WeaponModifierComponent on it.
                modifiedComp.ModifyBullet((EWEAPON_BULLETS)eWB);
            }
        }
    }
}
