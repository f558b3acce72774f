/*
 * Editor gizmo: wire sphere of the owner projectile's hit radius here.
 */
using UnityEngine;

public class ProjectileTracerMoveComponent : ProjectileMoveComponent
{
    protected void OnDrawGizmos()
    {
        // end location
        Gizmos.DrawWireSphere(transform.position, ownerProjectile.HitRadius);
    }
}
