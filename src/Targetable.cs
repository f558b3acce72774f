/*
 * Base for damageable objects: keeps health clamped between 0 and MaxHealth and raises events when
 * it changes, leaving damage handling to subclasses through TakeDamage.
 */
using UnityEngine;


public abstract class Targetable : MonoEnhance
{
    public delegate void ENotify_Changed(int oldHealth, int currHealth);
    public delegate void ENotify_Update(int currHealth);

    public bool bCanBeDamaged = false;

    public bool IsWorldGeometry = false;
    public bool IsProjectileTarget = false;

    public event ENotify_Update OnNotify_HealthUpdate;
    public event ENotify_Changed OnNotify_HealthChanged;

    public bool IsAlive { get; set; }
    public bool IsInvincible { get; set; }

    public int MaxHealth = 100;
    /// <summary>
    /// Writing this field directly skips the clamp and events that Health applies.
    /// </summary>
    public int currentHealth = 100;

    public Vector3 Location
    {
        get
        {
            return transform.position; 
        }
    }
    public Quaternion Rotation
    {
        get
        {
            return transform.rotation; 
        }
    }

    public int Health
    {
        get
        {
            return currentHealth;
        }
        set
        {
            // Clamps to 0..MaxHealth, then raises OnNotify_HealthUpdate with the stored value.
            currentHealth = Mathf.Min(MaxHealth, value);
            currentHealth = Mathf.Max(currentHealth, 0);
            if (OnNotify_HealthUpdate != null)
                OnNotify_HealthUpdate.Invoke(currentHealth);
        }
    }

    public abstract void TakeDamage(int dmgAmount, GameObject dmgCauser, Vector3 hitLoc, Vector3 hitMomentum);

    /// <summary>
    /// Raises OnNotify_HealthUpdate through the setter, then OnNotify_HealthChanged with old and
    /// clamped values: at MaxHealth 100 and health 90, adding 25 reports (90, 100).
    /// </summary>
    public void ChangeHealth(int value)
    {
        int oldHealth = Health;
        Health += value;
        if (OnNotify_HealthChanged != null)
            OnNotify_HealthChanged.Invoke(oldHealth, Health);
    }
}
