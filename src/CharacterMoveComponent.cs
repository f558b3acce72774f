/*
 * Drives a character with a Rigidbody in one of two modes chosen by UseFixedUpdate. When it is
 * false, each MoveTowards call normalizes the input, accelerates through calcVelocity over
 * Time.deltaTime and writes the result to the Rigidbody's velocity. When it is true, MoveTowards
 * only stores the input, and FixedUpdate later runs doUpdateMovement, which accelerates over
 * Time.fixedDeltaTime and moves the transform directly. Both modes share currAccel and
 * currVelocity, which StopMovement and ApplyVelocity reset, and two helpers test a line or a
 * sphere against the wall or obstacle layers.
 */
using UnityEngine;


public class CharacterMoveComponent : MonoBehaviour
{
    [HideInInspector]
    public Collider CollisionComponent = null;

    public float MaxMoveSpeed = 3.0f;       ///< How fast this character turrent should move
    public float MaxAccelSpeed = 20.0f;
    protected Vector3 currAccel = Vector3.zero;
    protected Vector3 currVelocity = Vector3.zero;
    protected Vector3 currInputForce = Vector3.zero;

    public Rigidbody RootRigidbody { get; protected set; }
    public Transform RootComponent { get; protected set; }

    /// <summary>
    /// Check which wall layer would block line traces
    /// </summary>
    public LayerMask MASK_PATH_WALL;
    /// <summary>
    /// Check which obstacle layer would block line traces
    /// </summary>
    public LayerMask MASK_PATH_OBSTRUCTED;

    public Vector3 Acceleration { get { return currAccel; } }
    public Vector3 Velocity { get { return currVelocity; } }

    public float SpeedModifier { get; set; }
    public float ModifiedMaxSpeed { get { return MaxMoveSpeed * SpeedModifier; } }
    public float ModifiedMaxAcceleration { get { return MaxAccelSpeed * SpeedModifier; } }

    public bool UseFixedUpdate = false;


    public void Awake()
    {
        this.CollisionComponent = GetComponent<Collider>();
        this.RootRigidbody = GetComponent<Rigidbody>();
        this.RootComponent = transform;
        // SpeedModifier is 0 until this runs, which would make both modified limits 0; 1 leaves
        // MaxMoveSpeed and MaxAccelSpeed unscaled.
        this.SpeedModifier = 1;
    }

    public void FixedUpdate()
    {
        if (UseFixedUpdate) {
            doUpdateMovement();
        }
    }

    public void ApplyVelocity(Vector3 newVelocity )
    {
        // Tracked velocity is zeroed so the next calcVelocity starts from rest, while the impulse
        // goes to the Rigidbody as an instant velocity change that ignores mass.
        currVelocity = Vector3.zero;
        RootRigidbody.AddForce(newVelocity, ForceMode.VelocityChange);
    }

    public void MoveTowards(Vector3 inForce)
    {
        if (!UseFixedUpdate) {
            calcVelocity(Time.deltaTime, inForce.normalized);
            RootRigidbody.velocity = currVelocity;
        } else {
            // Stored unnormalized and used by the next doUpdateMovement; calcVelocity clamps the
            // resulting acceleration, so lengths above 1 act like 1 and shorter inputs give
            // proportionally less.
            currInputForce = inForce;
        }
    }

    public void StopMovement()
    {
        currAccel = Vector3.zero;
        currVelocity = Vector3.zero;
        currInputForce = Vector3.zero;
        RootRigidbody.velocity = currVelocity;
    }

    /// <summary>
    /// return true if the line from A to B hits MASK_PATH_WALL (MASK_PATH_OBSTRUCTED if isAllObs)
    /// </summary>
    public bool IsPathObstructed(Vector3 A, Vector3 B, float BoundingRadius, bool isAllObs)
    {
        var v = B - A;
        float dist = v.magnitude;
        RaycastHit hit;
        if (Physics.Linecast(A, B, out hit, isAllObs ? MASK_PATH_OBSTRUCTED : MASK_PATH_WALL)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// return true if a sphere at DestPos overlaps MASK_PATH_WALL (MASK_PATH_OBSTRUCTED if isAllObs)
    /// </summary>
    public bool IsPathObstructed(Vector3 DestPos, float BoundingRadius, bool isAllObs)
    {
        LayerMask currMask = (isAllObs) ? MASK_PATH_OBSTRUCTED : MASK_PATH_WALL;
        Collider[] colliders = Physics.OverlapSphere(DestPos, BoundingRadius, currMask);
        if (colliders != null && 0 < colliders.Length) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 角色移动实现
    /// </summary>
    protected void doUpdateMovement()
    {
        // With no input this step, velocity decays by 20% per fixed step, e.g. 3 → 2.4 → 1.92,
        // because zero input then adds no acceleration.
        if (currInputForce.IsNearlyZero() && !currVelocity.IsNearlyZero())
        {
            currVelocity *= 0.8f;
        }

        float deltaTime = Time.fixedDeltaTime;
        Vector3 oldLocation = RootComponent.position;
        Vector3 delta = Vector3.zero;

        calcVelocity(deltaTime, currInputForce);
        // Input counts for one step only, so MoveTowards has to be called every fixed step or the
        // decay above takes over.
        currInputForce = Vector3.zero;

        if (!currVelocity.IsNearlyZero())
        {
            delta = currVelocity * deltaTime;
            RootComponent.position = oldLocation + delta;
        }
    }

    protected bool isExceedingMaxSpeed(float MaxSpeed)
    {
        MaxSpeed = Mathf.Max(0f, MaxSpeed);
        float MaxSpeedSquared = MaxSpeed * MaxSpeed;

        float OverVelocityPercent           = 1.01f;
        // The 1% tolerance is applied to the squared speed: MaxSpeed 3 gives 9.09, so speeds up to
        // about 3.015 still count as within the limit.
        float MaxSpeedSquaredWithTolerance  = MaxSpeedSquared * OverVelocityPercent;

        return currVelocity.sqrMagnitude > MaxSpeedSquaredWithTolerance;
    }

    protected void clampedToMaxSizePrecise(ref Vector3 vel, float MaxSize)
    {
        float CurrentVelocitySizeSquared = vel.sqrMagnitude;
        if (CurrentVelocitySizeSquared > MaxSize*MaxSize) {
            // Rescales to exactly MaxSize, e.g. (4,0,3) with MaxSize 3 becomes (2.4,0,1.8); a zero
            // vector never enters this branch, so there is no division by zero.
            vel *= (MaxSize / vel.magnitude);
        }
    }

    /// <summary>
    /// accelerate to given force
    /// </summary>
    protected void calcVelocity(float DeltaTime, Vector3 inForce)
    {
        float accelSize = ModifiedMaxAcceleration;
        float maxSpeed  = ModifiedMaxSpeed;

        // Apply input with acceleration
        currAccel = inForce * accelSize;
        // clamp to max accel
        if (currAccel.sqrMagnitude >= accelSize * accelSize)
        {
            currAccel = currAccel.normalized * accelSize;
        }

        // With default values and a unit input, acceleration is 20, so at a 0.02 step velocity
        // grows by 0.4 per step and is clamped to 3 on the eighth step.
        currVelocity += currAccel * DeltaTime;
        clampedToMaxSizePrecise(ref currVelocity, maxSpeed);
    }

}
