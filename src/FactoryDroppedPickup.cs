/*
 * Spawns health, ammo and weapon pickups from the SpawnPool on this object and despawns them back
 * to it. Each drop marks the pickup as dropped and sets its class or weapon before it starts, so
 * its Start takes the dropped path. A pickup reused from the pool is started by hand, as the note
 * in DropHealth explains.
 */
using UnityEngine;
using PathologicalGames;

public class FactoryDroppedPickup : MonoSingleton<FactoryDroppedPickup>
{
    #region GLOBAL MEMBERS
    [HideInInspector]
    public SpawnPool thisPool;
    public GameObject DroppedWeapon;
    public GameObject DroppedAmmo;
    public GameObject DroppedHealth;
    public GameObject DroppedBHealth;
    #endregion

    #region MEMBER METHODS
    private void Awake()
    {
        thisPool = GetComponent<SpawnPool>();
    }

    public DroppedPickup DropHealth(Vector3 vPos, bool isBig = false)
    {
        // isBig picks the DroppedBHealth prefab instead of DroppedHealth; when the spawned object
        // has no DroppedPickup component, this returns null.
        var objPickup = thisPool.Spawn(isBig? DroppedBHealth : DroppedHealth, vPos, Quaternion.identity);
        if (null != objPickup)
        {
            DroppedPickup thisPickup = objPickup.GetComponent<DroppedPickup>();
            if (null != thisPickup)
            {
                thisPickup.IsDropped = true;
                // A pickup reused from the pool ran its Start on its first drop, so it is
                // started again here (it was hidden when put back).
                if (thisPickup.HasHidden) thisPickup.Start();
                return thisPickup;
            }
        }
        return null;
    }
    public DroppedPickup DropAmmo(Vector3 vPos, string AmmoClass)
    {
        var objPickup = thisPool.Spawn(DroppedAmmo, vPos, Quaternion.identity);
        if (null != objPickup)
        {
            DroppedPickup_Ammo thisPickup = objPickup.GetComponent<DroppedPickup_Ammo>();
            if (null != thisPickup)
            {
                thisPickup.IsDropped = true;
                // Set before Start so the icon and class are right when the pickup shows.
                thisPickup.SetPickupClass(AmmoClass);
                if (thisPickup.HasHidden) thisPickup.Start();
                return thisPickup;
            }
        }
        return null;
    }
    public DroppedPickup DropWeapon(Vector3 vPos, int weaponID)
    {
        var objPickup = thisPool.Spawn(DroppedWeapon, vPos, Quaternion.identity);
        if (null != objPickup)
        {
            DroppedPickup_Weapon thisPickup = objPickup.GetComponent<DroppedPickup_Weapon>();
            if (null != thisPickup)
            {
                thisPickup.IsDropped = true;
                // Also stops the weighted roll, so the pickup gives exactly weaponID.
                thisPickup.SetPickupValue(weaponID);
                if (thisPickup.HasHidden) thisPickup.Start();
                return thisPickup;
            }
        }
        return null;
    }

    public void DropDestroy(GameObject objPickup)
    {
        // Used by DroppedPickup once a dropped pickup is taken or times out.
        thisPool.Despawn(objPickup.transform);
    }
    #endregion
}
