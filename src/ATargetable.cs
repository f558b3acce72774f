/*
 * Base for damageable objects: binds the collider, sprite and colour tween, and runs the damage
 * pipeline. TakeDamage scales the hit in calcActualDamage, applies it to health and records the
 * attacker on the controller. It then either calls Died or applies momentum and a red flash
 * through overridable hooks. AController sets and clears Controller through PossessedBy and
 * UnPossessed, and Respawn restores the alive state and the multipliers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ATargetable : Targetable
{
    #region Field
    #region Bind Component
    [UnityEngine.HideInInspector]
    public Collider CollisionComponent;
    protected SpriteRenderer BodyComponent;
    protected TweenColor BodyTweenColor;
    #endregion
    #region Anchor Point
    public Transform Socket_Health;
    #endregion
    #region Effect Multiply
    [UnityEngine.HideInInspector]
    public float DamageMultiply = 1.0f;
    /// <summary>
    /// Scales incoming damage after the controller hook; Respawn resets it to 1.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float BeDamageMultiply = 1.0f;
    #endregion
    #endregion
    //////////////////////////////////////////////////////////////////////////
    #region Property
    public AController Controller
    {
        get; protected set;
    }
    public int AllWeaponFireCount
    {
        get; set;
    }
    
    #endregion
    //////////////////////////////////////////////////////////////////////////
    #region MonoBehaviour Function
    public virtual void Awake()
    {
        CollisionComponent = GetComponent<Collider>();

        // The sprite may sit on a child object. The tween is taken from the sprite's object, or
        // from this object when no sprite exists; notifyTakeDamage and Died use BodyTweenColor
        // without a null check, so one of them must carry it.
        BodyComponent = GetComponentInChildren<SpriteRenderer>();
        if (null != BodyComponent)
        {
            BodyTweenColor = BodyComponent.gameObject.GetComponent<TweenColor>();
        }
        else {
            BodyTweenColor = GetComponent<TweenColor>();
        }

        IsAlive = true;
        IsInvincible = false;
    }
    #endregion

    #region ATargetable Implement
    public virtual void Respawn()
    {
        // Restores health to MaxHealth and resets both multipliers and the fire counter;
        // ACharacter calls this first from its override.
        IsAlive = true;
        IsInvincible = false;
        
        currentHealth = MaxHealth;

        DamageMultiply = 1.0f;
        BeDamageMultiply = 1.0f;

        AllWeaponFireCount = 0;
    }
    public virtual void PossessedBy(AController Control)
    {
        Controller = Control;
    }
    public virtual void UnPossessed()
    {
        Controller = null;
    }
    public Transform GetSocket_HealthBar()
    {
        return Socket_Health;
    }
    public Vector3 GetCollisionCenter()
    {
        // Falls back to Location when there is no collider.
        return (CollisionComponent != null) ? CollisionComponent.bounds.center : Location;
    }
    public Vector3 GetCollisionExtents()
    {
        if (null != CollisionComponent)
        {
            return CollisionComponent.bounds.extents;
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Treats the collider as a cylinder from its bounds, with the x extent as radius and the y
    /// extent as half height; both are 0 without a collider.
    /// </summary>
    public void GetCollisionCylinder(out float CollisionRadius, out float CollisionHalfHeight)
    {
        Vector3 CollisionExtents = GetCollisionExtents();
        CollisionRadius = CollisionExtents.x;
        CollisionHalfHeight = CollisionExtents.y;
    }
    //////////////////////////////////////////////////////////////////////////
    protected int calcActualDamage(GameObject dmgCauser, int amount, Vector3 hitLoc)
    {
        // Negative input becomes 0 and invincibility forces 0. The controller may then change the
        // value, and the result is scaled and truncated: 7 with BeDamageMultiply 1.5 gives
        // (int)10.5 = 10.
        amount = Mathf.Max(amount, 0);
        if (IsInvincible)
        {
            amount = 0;
        }
        amount = notifyActualDamage(dmgCauser, amount, hitLoc);
        return (int)(amount * BeDamageMultiply);
    }
    protected virtual int notifyActualDamage(GameObject dmgCauser, int dmgAmount, Vector3 hitLoc)
    {
        if (null != Controller)
        {
            return Controller.NotifyActualDamage(dmgAmount, dmgCauser, hitLoc);
        }
        return dmgAmount;
    }
    protected virtual void notifyTakeDamage(GameObject dmgCauser, int dmgAmount, Vector3 hitLoc)
    {
        // A flash that is already running is not restarted. The captured colour is where the tween
        // starts, going toward red, and the second callback puts that colour back and disables the
        // tween so the next hit can flash again.
        if (!BodyTweenColor.enabled)
        {
            var currColor = (null != BodyComponent) ? BodyComponent.color : Color.white;
            StartCoroutine(doDelayAction(0.3f, () => {
                BodyTweenColor.enabled = true;
                BodyTweenColor.from = currColor;
                BodyTweenColor.to = Color.red;
            }, () => {
                BodyTweenColor.value = currColor;
                BodyTweenColor.enabled = false;
            }));
        }
    }
    protected virtual void applyHitMomentum(Vector3 hitLoc, Vector3 hitMomentum)
    {

    }
    public override void TakeDamage(int dmgAmount, GameObject dmgCauser, Vector3 hitLoc, Vector3 hitMomentum)
    {
        // Dead targets, and any with bCanBeDamaged false, ignore all damage.
        if (!IsAlive || !bCanBeDamaged)
        {
            return;
        }

        {
            // Health changes before the death check, so the check below sees this hit.
            int dmgActualAmount = this.calcActualDamage(dmgCauser, dmgAmount, hitLoc);
            this.ChangeHealth(-dmgActualAmount);

            // In case never be null param
            if (hitLoc == Vector3.zero)  hitLoc = Location;

            // Notify Controller to be last damaged
            AController causerController = dmgCauser.GetComponent<AController>();
            // dmgCauser must be non-null for GetComponent; a causer without an AController sets
            // LastDamager to null.
            if (null != Controller)
            {
                Controller.LastDamager = causerController;
            }
            // A killing hit skips knockback and the flash; Died handles the rest.
            if (Health <= 0)
            {
                // Is Killed
                this.Died(dmgCauser, hitLoc, hitMomentum);
            }
            else
            {
                applyHitMomentum(hitLoc, hitMomentum);
                notifyTakeDamage(dmgCauser, dmgActualAmount, hitLoc);
            }
        }
    }
    public virtual void Died(GameObject dmgCauser, Vector3 hitLoc, Vector3 hitMomentum)
    {
        if (!IsAlive)
        {
            return;
        }
        IsAlive = false;
        // Health ends at 0: positive health is capped to 0 when dying by other means, and the
        // setter clamps at 0, so overkill never leaves it below zero.
        Health = Mathf.Min(0, Health);
        // Stops any running damage flash once dead.
        BodyTweenColor.enabled = false;

        {
            AController causerController = dmgCauser.GetComponent<AController>();
            if (null != Controller)
            {
                // The controller learns of its death together with the killer's controller, which
                // may be null.
                Controller.NotifyPawnDied(causerController);
            }
        }
    }
    #endregion
    //////////////////////////////////////////////////////////////////////////
    protected IEnumerator goKickBack(Vector3 deltaPos)
    {
        // Moves by deltaPos in local space five times with a 0.01 second wait between, for a total
        // shift of 5 * deltaPos.
        for (int i = 0; i < 5; i++)
        {
            this.transform.Translate(deltaPos);
            yield return new WaitForSeconds(0.01f);
        }
    }
}//!< ATargetable
