/*
 * Snapshots the pawn when used and rolls it back three seconds later: UseSkill records location,
 * health and, for a finite-ammo weapon, its ID and ammo counts, and TickSpecial writes health and
 * location back and restores the ammo if that same weapon is still held. TestFlashPos searches for
 * a clear spot along a line from a given position.
 */
using UnityEngine;

public class Skill_FlashBack : SkillComponent
{
    protected int CurrHealth;
    protected Vector3 currPos = Vector3.zero;
    protected int CurrWeaponID = -1;
    protected int CurrAmmoUsed;
    protected int CurrAmmoSpare;

	protected int CurrMoney;
	protected int CurrScore;

	protected float CurrSkillPoint;

    protected float timeElapsed;

    public override void ReInit(AIController thisCtl)
    {
        base.ReInit(thisCtl);
        // After base.ReInit, which clears NeedTicked, so the flag ends true.
        NeedTicked = true;
    }

    public override bool UseSkill(AIController thisCtl)
    {
        if (CanUse)
        {
            Vector3 prevLoc = thisCtl.Location;
            doCachedBackVal(thisCtl);

            // Rollback falls due three seconds after use, measured against Time.time.
            timeElapsed = Time.time + 3.0f;
            CanUse = false;
            return true;
        }
        return false;
    }

    public override bool TickSpecial(AIController thisCtl, float fDeltaTime)
    {
        if (!CanUse && Time.time >= timeElapsed)
        {
            doCachedRestoreVal(thisCtl);

            CanUse = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Looks behind the facing, or along the velocity when its squared 2D size exceeds 0.1, for the
    /// farthest unobstructed point from 7 down to 0.5 in 0.5 steps; inPos keeps its value if all 14
    /// points are blocked.
    /// </summary>
    protected void TestFlashPos(AIController thisCtl, ref Vector3 inPos)
    {
        ACharacter thisPawn = thisCtl.ControllPawn;
        Vector3 testDir = thisPawn.transform.forward * -1.0f;
        Vector3 prevVelocity = thisCtl.MovementComponent.Velocity;
        if (Vector3Extensions.SizeSquared2D(prevVelocity) > 0.1f) {
            testDir = prevVelocity.normalized;
        }

        float startDist = 7.0f;
        for (float dist = startDist; dist > 0.0f; dist -= 0.5f) {
            Vector3 testLoc = inPos + testDir * dist;

            if (thisCtl.MovementComponent.IsPathObstructed(testLoc, 0.5f, true)) {
                // 如果在这个位置有障碍物
                continue;
            }
            else {
                inPos = testLoc;
                break;
            }
        }
    }

    protected void doCachedBackVal(AIController thisCtl)
    {
        currPos = thisCtl.Location;
        CurrHealth = thisCtl.ControllTarget.Health;

        Weapon currWeapon = thisCtl.ControllPawn.CurrWeapon;
        // Ammo is saved only for finite-ammo weapons; the weapon ID check on restore stops it
        // being applied to a weapon switched in since, or to any weapon when none was saved.
        CurrWeaponID = -1;
        if (currWeapon.HasInfiniteSpareAmmo() == false) {
            CurrWeaponID = currWeapon.WeaponID;
            CurrAmmoUsed = currWeapon.AmmunitionComponent.AmmoUsedCount;
            CurrAmmoSpare = currWeapon.AmmunitionComponent.AmmoSpareCount;
        }
    }

    protected void doCachedRestoreVal(AIController thisCtl)
    {
        // Applies the values as they stood at use, overwriting any change made in the three
        // seconds since.
        thisCtl.ControllTarget.Health = CurrHealth;
        thisCtl.Location = currPos;

        Weapon currWeapon = thisCtl.ControllPawn.CurrWeapon;
        if (currWeapon.HasInfiniteSpareAmmo() == false && CurrWeaponID == currWeapon.WeaponID)
        {
            currWeapon.AmmunitionComponent.RestoreAmmo(CurrAmmoUsed, CurrAmmoSpare);
        }
    }
}
