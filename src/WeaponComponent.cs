/*
 * Defines the pieces a weapon is built from. WeaponComponent holds the owner link and the four
 * lifecycle hooks that Weapon calls. WeaponFireComponent adds muzzle lookup, aim direction and
 * random spread, and sends each shot either to an instant trace or to a projectile spawn.
 * WeaponFire_Firearms implements both paths for single shots and for pellet spreads. On the
 * instant path it sphere-casts from every muzzle, merges pellet hits per collider, and applies
 * damage and momentum computed by the projectile component from the hit count. The projectile path
 * spawns one projectile per muzzle or per pellet through that same component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//
// weapon main components
//
public abstract class WeaponComponent : MonoEnhance
{
    /// <summary>
    /// Set through AttachTo during Weapon's initialization, before this component's
    /// InitializeComponent runs.
    /// </summary>
    public Weapon OwnerWeapon { get; private set; }

    public void AttachTo( Weapon thisWeapon )
    {
        OwnerWeapon = thisWeapon;
    }

    public void DetachFrom()
    {
        OwnerWeapon = null;
    }

    /// <summary>
    /// Weapon calls these hooks: initialize once, reset on ResetComponent, and activate or put down
    /// together with the weapon.
    /// </summary>
    public abstract void InitializeComponent();
    public abstract void ResetComponent();
    public abstract void NotifyActivate();
    public abstract void NotifyPutdown();
}


//
// weapon core fire components
//

public abstract class WeaponFireComponent : WeaponComponent
{
    /// <summary>
    /// Holds one trace result; HitCount is the number of pellets that landed on HitComponent.
    /// </summary>
    public class TImpactInfo
    {

        public Collider HitComponent;
        public Targetable HitTarget;
        public Vector3 HitRayDir;
        public Vector3 HitLocation;
        public int HitCount;

        public TImpactInfo()
        {
            HitComponent = null;
            HitTarget = null;
            HitRayDir = Vector3.zero;
            HitLocation = Vector3.zero;
            HitCount = 0;
        }
    }
    //
    // fire related properties
    //
    public float MaxFireRange = 10.0f;
    /// <summary>
    /// Used as a diameter: CanAttack and single-shot traces halve it.
    /// </summary>
    public float MaxFireCaliber = 0.19f;                    //i.e. 5.56mm = 0.055f
    public float MaxFireInterval = 1.0f;
    public bool IsPelletFire = true;
    public bool IsInstantFire = true;
    public float FireMultipleTime = 0.1f;
    /// <summary>
    /// Number of shots per burst in Weapon's firing loop; values below 1 give one shot.
    /// </summary>
    public int FireMultipleCount;
    public int FireAmmoConsume = 1;
    public float PelletCaliber = 0.05f;
    public float PelletSpreadMultiplier = 1.0f;
    /// <summary>
    /// Largest sideways offset added to a unit aim direction; 0 disables spread.
    /// </summary>
    public float FireSpreed;
    public Transform[] MuzzleTrans;
    /// <summary>
    /// One entry per pellet: a muzzle-local direction added to the muzzle's firing direction.
    /// </summary>
    public List<Vector3> PelletOffset;

    /// <summary>
    /// Weapon resets this to 0 on StartFire and StopFire.
    /// </summary>
    public int MuzzleCount {get;set;}

    public override void InitializeComponent()
    {
     }
    public override void ResetComponent()
    {
    }
    public override void NotifyActivate()
    {
    }
    public override void NotifyPutdown()
    {
      	// Stops this component's coroutines when the weapon is put down.
      	StopAllCoroutines();
    }

    //
    // firing adjust paramater
    //
    public Transform GetMuzzleTransform( int idx )
    {
        // Indices wrap around the muzzle count, so with 2 muzzles index 3 uses muzzle 1. Returns
        // null when no muzzles are set.
        if (null != MuzzleTrans && 0 < MuzzleTrans.Length)
        {
            idx = idx % MuzzleTrans.Length;
            return MuzzleTrans[idx];
        }
        return null;
    }
    public Vector3 GetMuzzleLoc( int idx)
    {
        if (null != MuzzleTrans && 0 < MuzzleTrans.Length)
        {
            idx = idx % MuzzleTrans.Length;
            return MuzzleTrans[idx].position;
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Muzzle-local firing direction; subclasses can override the local up axis.
    /// </summary>
    public virtual Vector3 GetMuzzleRotate( int idx )
    {
        return Vector3.up;
    }
    /// <summary>
    /// aimRot is a muzzle-local offset added to the muzzle's world firing direction, so a pellet
    /// offset of (0.1, 0, 0) tilts the shot slightly along the muzzle's right axis. Without a
    /// muzzle the offset is used as is. Spread is then added and the result normalized.
    /// </summary>
    public Vector3 GetAdjustedAim( int idx, Vector3 aimRot )
    {
        Transform thisTrans = GetMuzzleTransform(idx);
        if (null != thisTrans)
        {
            Vector3 wpnRot = GetMuzzleRotate(idx);
            wpnRot = thisTrans.TransformDirection(wpnRot);
            aimRot = wpnRot + thisTrans.TransformDirection(aimRot);
        }
        return GetAdjustedSpread(idx, aimRot).normalized;
    }
    public Vector3 GetAdjustedSpread( int idx, Vector3 BaseAim )
    {
        if (0 < FireSpreed)
        {
            Transform thisTrans = GetMuzzleTransform(idx);
            if (null != thisTrans)
            {
                Vector3 randDir = thisTrans.TransformDirection(Vector3.right);
                // Random.Range with floats gives a value from 0 to 1, so the offset lies in
                // -0.5..0.5; with FireSpreed 0.2 the aim moves up to 0.1 along the muzzle's right
                // axis before normalizing.
                float randOffset = UnityEngine.Random.Range(0.0f, 1.0f) - 0.5f;
                return BaseAim + randDir * randOffset * FireSpreed;
            }
        }
        return BaseAim;
    }

    /// <summary>
    /// Returns Vector3.zero without a muzzle; CanAttack passes hasSpread false to get a steady
    /// direction.
    /// </summary>
    public Vector3 GetAimRotate(int idx, bool hasSpread = true)
    {
        Transform thisTrans = GetMuzzleTransform(idx);
        if (null != thisTrans)
        {
            Vector3 aimRot = GetMuzzleRotate(idx);
            aimRot = thisTrans.TransformDirection(aimRot);
            if (hasSpread)
            {
                aimRot = GetAdjustedSpread(idx, aimRot);
            }
            return aimRot.normalized;
        }
        return Vector3.zero;
    }

    public Vector3 GetAimEndTrace(int idx, Vector3 StartFireLoc, float FireRange)
    {
        // Because GetAimRotate normalizes, the end point lies exactly FireRange from the start.
        return StartFireLoc + (GetAimRotate(idx, true)) * FireRange;
    }

    public Vector3 GetAimStartTrace(int idx)
    {
        return GetMuzzleLoc(idx);
    }

    //
    // shooting : fire interface
    //
    public abstract void InstantFire();
    public abstract void ProjectileFire();
    /// <summary>
    /// IsInstantFire selects traces with immediate damage; otherwise projectiles are spawned.
    /// </summary>
    public void FireAmmunition()
    {
        if (IsInstantFire)
        {
            InstantFire();
        }
        else
        {
            ProjectileFire();
        }
    }
}

//
// firearms
//
public class WeaponFire_Firearms : WeaponFireComponent
{
     /// <summary>
     /// Fetched in InitializeComponent; both damage calculation and projectile spawning go through
     /// it.
     /// </summary>
     protected WeaponProjectileComponent ProjectileComponent;

    //
    // initialize part
    //
    public override void InitializeComponent()
    {
        ProjectileComponent = gameObject.GetComponent<WeaponProjectileComponent>();
    }
    //
    // spectial function for shotgun pellet;
    //

    public TImpactInfo CalcFireAllPellets( int idx, Vector3 StartTrace, out List<TImpactInfo> ImpactList )
    {
        float FireRange = MaxFireRange;
        float MaxDegree = 1.0f;
        // A MaxDegree of 1 makes this value equal to PelletSpreadMultiplier.
        float SpreadMultiplier = MaxDegree * PelletSpreadMultiplier;
        ImpactList = new List<TImpactInfo>();
        foreach (Vector3 Pelletoffset in PelletOffset)
        {
            Vector3 adjAimDir = GetAdjustedAim(idx, Pelletoffset * SpreadMultiplier);
            Vector3 EndTrace = StartTrace + (adjAimDir.normalized) * FireRange;
            List<TImpactInfo> currImpactList = null;
            CalcWeaponFire(StartTrace, EndTrace, out currImpactList, Vector2.one * PelletCaliber);
            foreach (var currImpact in currImpactList)
            {
                if (null != currImpact.HitComponent)
                {
                    bool isCombined = false;
                    for (int i = 0; i < ImpactList.Count; ++i )
                    {
                        var currPelletImpact = ImpactList[i];
                        if (currImpact.HitComponent == currPelletImpact.HitComponent)
                        {
                            isCombined = true;
                            ++currPelletImpact.HitCount;
                            break;
                        }
                    }
                    if (false == isCombined)
                    {
                        ImpactList.Add(currImpact);
                    }
                }
            }
        }
        return (0 < ImpactList.Count ? ImpactList[0] : null);
    }

    //
    // shooting part
    //
    protected void instantShotgun()
    {
        List<TImpactInfo> ImpactList = null;
        for (int i = 0; i < MuzzleTrans.Length; ++i)
        {
            Vector3 TraceStart = GetAimStartTrace(i);
            // ImpactList is rebuilt for each muzzle, so each muzzle's impacts are dealt before the
            // next muzzle fires.
            CalcFireAllPellets(i, TraceStart,  out ImpactList);
            foreach (var currImpact in ImpactList)
            {
                // Each merged impact takes damage once, scaled by the number of pellets that hit
                // it.
                ProcessInstantHit(currImpact, currImpact.HitCount );
            }
        }
    }
    protected void instantFirearms()
    {
        List<TImpactInfo> ImpactList = null;
        for (int i = 0; i < MuzzleTrans.Length; ++i)
        {
            Vector3 TraceStart = GetAimStartTrace(i);
            Vector3 TraceEnd = GetAimEndTrace(i, TraceStart, MaxFireRange);
            // The Extent vector's magnitude becomes the radius, so the sphere is half the caliber
            // times about 1.41.
            CalcWeaponFire(TraceStart, TraceEnd, out ImpactList, Vector2.one * (MaxFireCaliber * 0.5f) );
            foreach (var currImpact in ImpactList)
            {
                // A miss still produces an impact, with no target, and ProcessInstantHit ignores
                // it.
                ProcessInstantHit(currImpact);
            }
        }
    }

    public override void InstantFire()
    {
        if (IsPelletFire)
        {
            instantShotgun();
        }
        else
        {
            instantFirearms();
        }
    }

    /// <summary>
    /// Spawns one projectile per pellet per muzzle, aimed the same way as the instant pellet
    /// traces.
    /// </summary>
    protected void projectileFireShotgun()
    {
        float MaxDegree = 1.0f;
        float SpreadMultiplier = MaxDegree * this.PelletSpreadMultiplier;
        for (int i = 0; i < MuzzleTrans.Length; ++i)
        {
            Vector3 TraceStart = GetAimStartTrace(i);
            foreach (Vector3 Pelletoffset in PelletOffset)
            {
                Vector3 adjAimDir = GetAdjustedAim(i, Pelletoffset * SpreadMultiplier);
                Quaternion bulletRot = Quaternion.identity;
                GameObject spawnObj = ProjectileComponent.SpawnProjectile(TraceStart, adjAimDir, bulletRot);
            }
        }
    }
    protected void projectileFirearms()
    {
        for (int i = 0; i < MuzzleTrans.Length; ++i)
        {
            Vector3 TraceStart = GetAimStartTrace(i);
            Vector3 aimDir = GetAimRotate(i);
            Quaternion bulletRot = Quaternion.identity;
            GameObject spawnObj = ProjectileComponent.SpawnProjectile(TraceStart, aimDir, bulletRot);
        }
    }

    public override void ProjectileFire()
    {
        if (IsPelletFire)
        {
            projectileFireShotgun();
        }
        else
        {
            projectileFirearms();
        }
    }

    //
    // caculate fire impact
    //
    protected void ProcessInstantHit(TImpactInfo currImpact, int NumHits = 1)
    {
        // Damage and momentum come from the projectile component for the given hit count; damage
        // is rounded up and momentum points along the ray. The instigator's game object is passed
        // as the damage source, so the weapon must be possessed.
        if (null != currImpact.HitTarget)
        {
            NumHits = Mathf.Max(NumHits, 1);
            float fireDamage = ProjectileComponent.CalcHitDamage(NumHits);
            float fireMomentum = ProjectileComponent.CalcHitMomentum(NumHits);
            currImpact.HitTarget.TakeDamage(Mathf.CeilToInt(fireDamage), OwnerWeapon.Instigator.gameObject, currImpact.HitLocation, currImpact.HitRayDir * fireMomentum);
        }
    }

    /// <summary>
    /// Casts one sphere to the first hit on TRACE_BULLET. Hitting the instigator counts as a miss
    /// at the trace end rather than continuing past it. On a miss the location stays Vector3.zero,
    /// with no collider or target. ImpactList always holds exactly this one impact, with HitCount
    /// 1.
    /// </summary>
    public TImpactInfo CalcWeaponFire(Vector3 StartTrace, Vector3 EndTrace, out List<TImpactInfo> ImpactList, Vector2 Extent)
    {
        TImpactInfo resultInfo = new TImpactInfo();
        Vector3 traceDelta = EndTrace - StartTrace;

        RaycastHit hitInfo;
        Vector3 ImpactLoc = Vector3.zero;
        Collider HitComponent = null;
        Targetable thisHitTarget = null;
        if (Physics.SphereCast(StartTrace, Extent.magnitude, traceDelta.normalized, out hitInfo, traceDelta.magnitude, OwnerWeapon.TRACE_BULLET))
        {
            HitComponent = hitInfo.collider;
            if (null == hitInfo.collider)
            {
                ImpactLoc = EndTrace;
            }
            else
            {
                ImpactLoc = hitInfo.point;
                HitComponent = hitInfo.collider;
                thisHitTarget = hitInfo.collider.GetComponent<Targetable>();
                if (thisHitTarget == OwnerWeapon.Instigator)
                {
                    ImpactLoc = EndTrace;
                    thisHitTarget = null;
                    HitComponent = null;
                }
            }
	        }
        ImpactList = new List<TImpactInfo>();
        resultInfo.HitComponent = HitComponent;
        resultInfo.HitLocation = ImpactLoc;
        resultInfo.HitRayDir = traceDelta.normalized;
        resultInfo.HitTarget = thisHitTarget;
        resultInfo.HitCount = 1;
        ImpactList.Add(resultInfo);
        return resultInfo;
    }

    /// <summary>
    /// Draws one line per pellet per muzzle in the editor, using the raw pellet offsets without
    /// PelletSpreadMultiplier and a fresh random spread on each draw.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (IsPelletFire)
        {
            for (int i = 0; i < MuzzleTrans.Length; ++i)
            {
                Vector3 startLoc = GetAimStartTrace(i);
                foreach (Vector3 pellet in PelletOffset)
                {
                    Vector3 endLoc = GetAdjustedAim(i, pellet);
                    Vector3 destLoc = startLoc + endLoc.normalized * MaxFireRange;
                    Gizmos.DrawLine(startLoc, destLoc);
                }
            }
        }
    }
}
