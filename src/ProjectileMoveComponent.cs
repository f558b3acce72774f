using UnityEngine;


/// <summary>
/// projectile movement component
/// </summary>
public class ProjectileMoveComponent : MonoBehaviour {
    /// <summary>
    /// Required on the same object; Awake fetches it and every hit or fission goes through it.
    /// </summary>
    protected Projectile ownerProjectile;                   ///< owning projectile
    protected Transform rootComponent;                      ///< cached root component
    [Range(1, 50)]
    public float InitialMoveSpeed;                          ///< how fast this projectile should move
    protected float speedSmooth = 0.0f;                     ///< used by .SmoothDamp()
    [HideInInspector] public float MaxBoundDistance;        ///< how far it should keep moving
    protected float CurrentBoundDistance;                   ///< how far it has currently moved
    protected float currMoveSpeed;                          ///< cached move speed

    [HideInInspector] public bool bShouldStick = false;     ///< can stick target
    [HideInInspector] public bool bShouldBounce = false;    ///< can bounce target
    [HideInInspector] public bool bShouldFission = false;   ///< can fission 
    [HideInInspector] public bool bShouldTracking = false;  ///< can tracking enemy
    [HideInInspector] public bool bShouldRubberized = false;///< can form rubberized
    [HideInInspector] public bool bShouldBounceFission = false;///< can fission when bounce
    [HideInInspector] public bool IgnoreInstigatorCollisoin = false;

    protected Targetable TracerTarget = null;               //<current tracer target
    protected Targetable ImpactTarget = null;               ///< last impact target

    [HideInInspector] public float FissionDistance;         ///< run distance when bounce 
    public bool bAutoRotation = false;                      ///< rotate automate
    [Range(5, 100)]
    public float MaxMoveSpeed = 30.0f;                      ///< this projectile ultimate speed
    protected Vector3 currAccel = Vector3.zero;             ///< this forms trace direction
    protected Vector3 currVelocity = Vector3.zero;          ///< current frame velocity
    [HideInInspector] public bool bOnlyBounceWorldGeometry = true; ///< if only bounce world geometry, or bounce anything

    [Range(1, 10)]
    public int MaxBounceCount = 1;                          ///< how many times this projectile can bounce before destroy
    /// <summary>
    /// Reset to MaxBounceCount by InitializeComponent; counts down to 0, after which hits no longer
    /// bounce.
    /// </summary>
    protected int CurrentBounceCount = 1;                   ///< how many times this projectile has bounced

    /// <summary>
    /// current rigidbody component PROPERTY
    /// </summary>
    public Transform UpdatedComponent   { get { return rootComponent; } }
    public bool isPauseAI               { get; set; }

    /// <summary>
    /// current velocity
    /// </summary>
    public Vector3 Velocity             { get { return currVelocity; } }

    public bool bRotationFollowsVelocity = true;            ///< if rotate follows its velocity direction
    public Vector3 RotateDegreesPerSecond = Vector3.one;    ///< rotate degress per second

    /// <summary>
    /// setup projectile component
    /// </summary>
	public void Awake() 
    {
        this.ownerProjectile = GetComponent<Projectile>();
        this.rootComponent = transform;
        
        // Starts paused so nothing moves or collides until InitializeComponent is called.
        this.isPauseAI = true;
	}

    /// <summary>
    /// update projectile movement per frame
    /// </summary>
	public void FixedUpdate() 
    {
        // Returns false once paused; the order then steers, may split, moves and finally turns to
        // face the new velocity.
        if (doBoundProjectileMovement()) {
            doUpdateHoming();
            doUpdateFission();
            doUpdateMovement();
            doUpdateRotate();
        }
	}

    /// <summary>
    /// initialize this component with specifed force and moving limiation
    /// </summary>
    public void InitializeComponent(Vector3 InDir, float BoundDistance)
    {
        this.MaxBoundDistance       = BoundDistance;
        this.CurrentBoundDistance   = BoundDistance;
        this.CurrentBounceCount     = MaxBounceCount;

        this.currAccel              = InDir.normalized;
        this.isPauseAI              = false;
        this.speedSmooth = 0.0f;
        this.currMoveSpeed = this.InitialMoveSpeed;

        this.TracerTarget   = null;
        this.ImpactTarget   = null;
    }

    /// <summary>
    /// whether pause projectile's move
    /// </summary>
    protected virtual bool doBoundProjectileMovement()
    {
        if (!this.isPauseAI) {
            // Range is spent once under 0.01; ProcessOutOfRange fires once because the pause stops
            // later checks.
            this.isPauseAI = CurrentBoundDistance <= 0.01f;
            if (this.isPauseAI) {
                ownerProjectile.ProcessOutOfRange();
            }
        }
        return !this.isPauseAI;
    }

    /// <summary>
    /// tracing its target per frame
    /// </summary>
    protected void doUpdateHoming()
    {
        if (!this.bShouldTracking)
            return;

        if (!hasValidTarget()) {
            checkNewValidTarget();
        }

        if (null != TracerTarget) {
            var aimDir = (TracerTarget.Location - transform.position).normalized;
            // Turns the heading toward the target by a frame-rate based factor; at 0.02s it moves
            // 20% of the way each step.
            currAccel = Vector3.Lerp(currAccel, aimDir, Time.deltaTime * 10);
        }
    }

    /// <summary>
    /// make fission per frame
    /// </summary>
    protected void doUpdateFission()
    {
        if (!this.bShouldFission)
            return;

        // Fires once the projectile has travelled at least FissionDistance; e.g. max 10, distance
        // 3 splits when 7 or less remains.
        var fissionDist = FissionDistance + CurrentBoundDistance;
        if (fissionDist <= MaxBoundDistance) {
            var dir = currVelocity.normalized;
            ownerProjectile.ProcessFission(transform.position, dir, dir);
            // Cleared so the split happens only once per flight.
            bShouldFission = false;
        }
    }

    /// <summary>
    /// return true if has valid homing target
    /// </summary>
    protected bool hasValidTarget()
    {
        if (null != TracerTarget && TracerTarget.IsAlive) {
            return true;
        }
        TracerTarget = null;
        return false;
    }

    /// <summary>
    /// find valid target to trace
    /// </summary>
    protected void checkNewValidTarget()
    {
        var CurrLoc = transform.position;
        Targetable nearestTarget = null;
        // Start value above any real distance, so the first valid candidate always wins.
        var MinDist = 100000.0f;
        // is hitting any targets
        var hits = Physics.OverlapSphere(CurrLoc, ownerProjectile.HitRadius, ownerProjectile.TRACE_BULLET);
        foreach (var hit in hits) {
            var target = hit.gameObject.GetComponent<Targetable>();
            if (null == target || target == ownerProjectile.Instigator 
                || !target.IsAlive || !target.IsProjectileTarget || target.IsWorldGeometry) 
            {
                continue;
            }
            var Teammate = hit.gameObject.GetComponent<AController>();
            if (null != Teammate && Teammate.IsSameTeam(ownerProjectile.AiTeam))
                continue;

            // Skips the target just bounced off so homing does not steer straight back into it.
            if (null == ImpactTarget || target != ImpactTarget)
            {
            // check progress target's distance
            var dist = (CurrLoc - target.Location).Size2D();
            if (dist < MinDist)
            {
                MinDist = dist;
                nearestTarget = target;
            }}
        }

        if (null != nearestTarget) {
            TracerTarget = nearestTarget;
        }
    }

    /// <summary>
    /// projectile formed movement per frame
    /// </summary>
    protected void doUpdateMovement()
    {
        var oldLocation = rootComponent.position;
        var delta = Vector3.zero;

        calcVelocity(Time.fixedDeltaTime);

        delta = currVelocity * Time.fixedDeltaTime;
        rootComponent.position = oldLocation + delta;
        // Remaining range drops by the ground-plane distance moved, so vertical motion uses no
        // range.
        CurrentBoundDistance -= (oldLocation - transform.position).Size2D();        // calc move distance
    }

    /// <summary>
    /// 矢量方向指引
    /// </summary>
    protected void doUpdateRotate()
    {
        if (this.bRotationFollowsVelocity) {
            Vector3 VNorm = currVelocity.normalized;
            // The model is assumed to point along +X; it is turned so that axis faces the
            // velocity.
            rootComponent.rotation = Quaternion.FromToRotation(Vector3.right, VNorm);
        }
        if (this.bAutoRotation) {
            transform.Rotate(RotateDegreesPerSecond * Time.fixedDeltaTime, Space.Self);
        }
    }

    /// <summary>
    /// smoothly accelerate to destination speed
    /// </summary>
    protected void calcVelocity(float deltaTime)
    {
        // Starts at InitialMoveSpeed (set in InitializeComponent) and builds up toward MaxMoveSpeed.
        currMoveSpeed = Mathf.SmoothDamp(currMoveSpeed, MaxMoveSpeed, ref speedSmooth, deltaTime);
        currVelocity = currAccel.normalized * currMoveSpeed;
    }

    /// <summary>
    /// handle collision event
    /// </summary>
    protected void OnCollisionEnter(Collision collid)
    {
        if (isPauseAI) {
            return;
        }

        var otherC = collid.collider;
        var OtherT = otherC.GetComponent<Targetable>();
        bool valid = null != OtherT && OtherT.IsProjectileTarget;
        if (!valid) return;

        // ignore bullt between teammate
        var Teammate = otherC.GetComponent<AController>();
        if (null != Teammate && Teammate.IsSameTeam(ownerProjectile.AiTeam)) 
        {
            ownerProjectile.ProcessIgnoreCollisions(otherC);
            return;
        }

        // Only the first contact point is used for the normal and impact position.
        var norm = collid.contacts[0].normal;
        var impact_point = collid.contacts[0].point;

        // bounce world geometry or everything, WHETHER ??
        if ((!this.bOnlyBounceWorldGeometry || OtherT.IsWorldGeometry)) {
            bool BHasSideEffects = false;
            // ricochet only while in movement
            if (this.bShouldBounce && 0 < this.CurrentBounceCount) {
                // ricochet
                var pivot_vec = Vector3.Reflect(currVelocity, norm).normalized;
                // Flattened to keep the bounce in the horizontal plane; a straight-up reflection
                // would normalize to zero.
                pivot_vec.y = 0;
                pivot_vec = pivot_vec.normalized;
                currAccel = pivot_vec;
                --this.CurrentBounceCount;
                BHasSideEffects = true;
                this.TracerTarget = null;
                // Remembered so homing skips this target on its next search.
                this.ImpactTarget = OtherT;

                // also apply damage
                if (null != OtherT && OtherT.bCanBeDamaged) {
                    ownerProjectile.ProcessBounce(OtherT, pivot_vec, impact_point, norm, currVelocity.normalized);
                }
            }

            // fission when bullet impact
            if (bShouldBounceFission)
            {
                BHasSideEffects = true;
                ownerProjectile.ProcessFission(impact_point, norm, currVelocity.normalized);
            }

            // A bounce or split keeps the projectile flying; otherwise it falls through to touch
            // and stops.
            if (BHasSideEffects) {
                return;
            }
        }

        ownerProjectile.ProcessTouch(OtherT, impact_point, norm, currVelocity.normalized);
        // Paused after a touch so later collisions and movement are ignored.
        this.isPauseAI = true;
    }
}
