/*
 * Spawns projectiles, explosions and hit effects from the SpawnPool on this object and returns
 * them to it through DestroyProjectile.
 */
using UnityEngine;
using PathologicalGames;

public class FactoryProjectiles : MonoSingleton<FactoryProjectiles>
{
    #region GLOBAL MEMBERS
    [HideInInspector]
    public SpawnPool thisPool;
    public GameObject[] AllProjectileClass;
    #endregion
    #region MEMBER METHODS
    private void Awake()
    {
        thisPool = GetComponent<SpawnPool>();
    }

    public GameObject CreateProjectile(GameObject ProjectileClass, Vector3 vPos, Quaternion vRot)
    {
        var objProj = thisPool.Spawn(ProjectileClass, vPos, vRot);
        if (null != objProj)
        {
            // Reset on every spawn, so an instance taken again from the pool starts at unit scale
            // whatever scale it had before.
            objProj.localScale = Vector3.one;
            return objProj.gameObject;
        }
        // A failed spawn is logged with the prefab and yields null.
        UnityEngine.Debug.LogError(ProjectileClass.ToString());
        return null;
    }
    public GameObject CreateExplosion(GameObject ProjectExplosion, Vector3 vPos, Quaternion vRot)
    {
        var objProj = thisPool.Spawn(ProjectExplosion, vPos, vRot);
        return objProj.gameObject;
    }
    public GameObject CreateHitFX(GameObject ProjectileClass, Vector3 vPos, Quaternion vRot)
    {
        var objProj = thisPool.Spawn(ProjectileClass, vPos, vRot);
        return objProj.gameObject;
    }

    public void DestroyProjectile(GameObject thisProj)
    {
        thisPool.Despawn(thisProj.transform);
    }
    #endregion // MEMBER METHODS DECLARED
}
