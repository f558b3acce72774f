/*
 * Drives a stationary turret enemy. Each fixed tick it eases the turret's yaw toward a wanted
 * angle and drops invincibility once any tower in PrevTowers has died. When rtTargeting allows, it
 * picks the nearest live, attackable enemy from AllNoticeds, which is filled from outside, then
 * aims and fires at it. Respawn restores the team, body, aim state and weapon. Death pauses the
 * AI, spawns the explosion and, after a short delay, hides the object and broadcasts TowerDie.
 */
using UnityEngine;
using System.Collections.Generic;

public class AITower : AController {

    public GameObject ImpactExplosive;
    protected HUDHealthBar healthBars;

    public int IDBattleFront;
	public Weapon CurrWeapon;

    [SerializeField]
    protected bool NeedResetAiming = true;

    public Transform Turret;

    /// <summary>
    /// Towers that guard this one: while the list is non-empty the body starts invincible, and
    /// doUpdateState lifts that as soon as any of them is not alive.
    /// </summary>
    public List<AITower> PrevTowers;

    [SerializeField]
    protected bool isPrimer;

    [HideInInspector]
    public List<AIController> AllNoticeds;

    protected AIController currEnemy;

    protected RegulatorTimer rtTargeting;

    protected float VelAngle; // the temp value of SmoothDamp
    protected float CurrAngle;// the current angle of cannon
    protected float WantedAngle;// the wanted angle of cannon

    public int TeamIndex = GlobalConst.TEAM_FREE2ALL;

    public AITower()
        : base() {
    }

    public override void Awake() {
        base.Awake();

        healthBars = GetComponentInChildren<HUDHealthBar>();

        ControllTarget = GetComponent<ATargetable>();
        ControllTarget.IsAlive = true;
        ControllTarget.IsInvincible = PrevTowers.Count > 0;

        // doCheckTarget only proceeds when this timer reports ready, so target selection is not
        // tied to every fixed tick.
        rtTargeting = new RegulatorTimer(4);
        AllNoticeds = new List<AIController>();
    }

    public void Start() {
        if( healthBars != null ) {
            healthBars.BindTarget(ControllTarget);
            healthBars.SetName(AiName);
            healthBars.SetHealth(ControllTarget.Health);
            healthBars.SetAlwaysShow();
        }
    }

    public void FixedUpdate() {
        // NotifyPawnDied sets IsPauseAI, which stops all four steps below for a dead tower.
        if( !IsAlive || IsPauseAI ) return;

        // The turret eases toward the WantedAngle left by the previous tick before a new target is
        // chosen and aimed at.
        doUpdateAiming();
        doUpdateState();
        doCheckTarget();

        doTakeAimAndShoot();
    }

    public override void Respawn() {
        base.Respawn();
        AiTeam = TeamIndex;

        ControllTarget.Respawn();
        // The body's Respawn clears invincibility; the rule of Awake applies again.
        ControllTarget.IsInvincible = PrevTowers.Count > 0;
        Possess(ControllTarget);

        // Clearing the SmoothDamp velocity as well keeps the turret from carrying spin over from
        // before death.
        VelAngle = 0f;
        CurrAngle = 0f;
        WantedAngle = 0f;

        currEnemy = null;

        if( CurrWeapon != null ) {
            CurrWeapon.InitializeComponent();
            CurrWeapon.PossessedBy(ControllTarget);

            CurrWeapon.Activate();
        }
    }

    // by fixedUpdate
    protected void doUpdateAiming() {
        // adjust currAngle
        if( CurrAngle != WantedAngle ) {
            // Smooth time is five fixed steps, e.g. 0.1 s at a 0.02 s step; SmoothDamp approaches
            // the target asymptotically, so this branch may keep running with ever smaller moves.
            float newAngle = Mathf.SmoothDamp(CurrAngle, WantedAngle, ref VelAngle, 5f * Time.fixedDeltaTime);

            CurrAngle = newAngle;

            // Only the yaw is replaced; the pitch and roll of the turret's local rotation are
            // kept.
            Vector3 newEular = Turret.localEulerAngles;
            newEular.y = CurrAngle;
            Turret.localRotation = Quaternion.Euler(newEular);
        }
    }

    protected void doUpdateState() {
        // Invincibility only ever goes from true to false here, and once it is lifted the loop is
        // skipped.
        if( !ControllTarget.IsInvincible ) {
            return;
        }

        if( PrevTowers.Count > 0 ) {
            foreach(var prevTower in PrevTowers) {
                if( !prevTower.IsAlive ) {
                    ControllTarget.IsInvincible = false;
                    break;
                }
            }
        }
    }

    public override void NotifyPawnKilled(AController dmgKilled) {
        base.NotifyPawnKilled(dmgKilled);

        if( OwnerInstigator != null && OwnerInstigator.IsAlive ) {
            OwnerInstigator.NotifyPawnKilled(dmgKilled);
        }
    }

    public override void NotifyPawnDied(AController dmgKiller) {
        DropMoneys = dropRandom_Money();

        base.NotifyPawnDied(dmgKiller);
        CurrWeapon.StopFire();
        IsPauseAI = true;

        currEnemy = null;

        doSpawnImpactExplode(Location);

        // The short delay lets the explosion spawn before the tower object is deactivated and
        // listeners receive it together with isPrimer.
        StartCoroutine(doDelayAction(0.15f, ()=> {
            gameObject.SetActive(false);

            Messenger<AITower, bool>.Broadcast(MessageTypes.TowerDie, this, isPrimer);
        }));
    }

    public void AdjustWeaponAiming(Vector3 AimingPos, bool isUpdateSelf = true) {
        if( CurrWeapon == null ) {
            return;
        }

        // 仅恢复的时候
        if( AimingPos.SizeSquared2D() == 0f ) {
            // A zero-length aim point means no target: towers with NeedResetAiming return to angle
            // 0, the others hold their last angle.
            if( NeedResetAiming ) {
                WantedAngle = 0f;
            }
            return;
        }

        // Only the horizontal direction from the tower matters, and normalizing long vectors
        // leaves that direction unchanged.
        Vector3 worldAimPos = AimingPos - Location;
        worldAimPos.y = 0f;
        if( worldAimPos.sqrMagnitude > 1f ) {
            worldAimPos = worldAimPos.normalized;
        }

        Vector3 targetDir = transform.forward;
        Vector3 CurrUp = transform.up;

        // doUpdateAiming applies the result as the turret's local Y euler angle.
        WantedAngle = MathUtility.GetAngleByForward(worldAimPos, targetDir, CurrUp);
    }

    protected void doCheckTarget() {
        if( !rtTargeting.IsReady() ) {
            return;
        }

        // The search range is the weapon range capped at 10 units and shrinks to each closer hit,
        // so the loop ends with the nearest; e.g. with FireRange 15 and attackable enemies at 8
        // and 6, the one at 6 is picked.
        float fireRange = Mathf.Min(CurrWeapon.FireRange, 10f);

        AIController nearestEnemy = null;
        var towerPos = Location;

        foreach(var noticed in AllNoticeds) {
            var enemy = noticed;
            if( enemy == null || !enemy.IsAlive ) {
                continue;
            }

            var enemyCtl = enemy;
            var enemyPos = enemyCtl.Location;
            // Flattening to the tower's height makes both the attack-check direction and the
            // distance purely horizontal.
            enemyPos.y = towerPos.y;

            if( !CurrWeapon.CanAttack(enemyCtl.ControllTarget, Location, (enemyPos - towerPos).normalized) ) {
                continue;
            }

            var Distance = (enemyPos - towerPos).Size2D();
            if( Distance < fireRange ) {
                fireRange = Distance;
                nearestEnemy = enemy;
            }
        }

        currEnemy = nearestEnemy;
        // With no target the weapon stops, and aim resets or holds according to NeedResetAiming.
        if( currEnemy == null ) {
            CurrWeapon.StopFire();
            AdjustWeaponAiming(Vector3.zero);
        }
    }

    protected void doTakeAimAndShoot() {
        if( currEnemy == null ) {
            return;
        }

        if( CurrWeapon == null ) {
            return;
        }

        var targetPos = currEnemy.Location;
        AdjustWeaponAiming(targetPos);

        // StartFire is called only on the transition into firing, not on every tick.
        if( !CurrWeapon.IsFiring ) {
            CurrWeapon.StartFire();
        }
    }

    protected void doSpawnImpactExplode(Vector3 HitLocation) {
        if( ImpactExplosive != null ) {
            var explosion = Instantiate(ImpactExplosive, HitLocation, Quaternion.identity);
            if( explosion != null ) {
                explosion.SetActive(true);
            }
        }
    }

}
