/*
 * Creates weapons as new instances of the prefabs in AllWeaponClass, not from a pool, and destroys
 * them outright. GiveOrSpawnWeapon hands a weapon to a pawn: it creates the weapon and checks what
 * the pawn already holds of the same WeaponClass. It then either keeps the old weapon or replaces
 * it, and equips the result.
 */
using System;
using UnityEngine;

public class FactoryWeapons : MonoSingleton<FactoryWeapons>
{
    #region GLOBAL MEMBERS
    [HideInInspector]
    public PoolManager thisPool;
    public GameObject[] AllWeaponClass;
    #endregion
    #region MEMBER METHODS
    private void Awake()
    {
        thisPool = GetComponent<PoolManager>();
        thisPool.InitializeCached();
    }
    public int RandomWeaponID(bool needDual = false, bool isLocal = false, bool needHeavy = false)
    {
        // Random.Range with ints excludes the upper bound, so by default this returns 10 to 14.
        // needDual raises the top to 19 and needHeavy to 22, and a local dual request starts at 15
        // instead of 10.
        int maxWeaponCnt = 15;
        if (needHeavy) maxWeaponCnt = 23;
        else if(needDual) maxWeaponCnt = 20;

        if(isLocal)
            return needDual? UnityEngine.Random.Range(15, maxWeaponCnt) : UnityEngine.Random.Range(10, maxWeaponCnt);
        else
            return needDual? UnityEngine.Random.Range(10, maxWeaponCnt) : UnityEngine.Random.Range(10, maxWeaponCnt);
    }

    public int RandomNewComber_WeaponID()
    {
        // Returns 10, 11 or 12.
        return UnityEngine.Random.Range(10, 13);
    }

    public Weapon GetWeaponClass(int WeapID)
    {
        WeapID = Mathf.Min(WeapID, AllWeaponClass.Length-1);
        return AllWeaponClass[WeapID].GetComponent<Weapon>();
    }
    public int GetWeaponID(GameObject WeaponClass)
    {
        for(int i=0, iLen = AllWeaponClass.Length; i < iLen; ++i)
        {
            // Matches prefab names case-insensitively and returns -1 when none matches.
            if(0 == string.Compare(AllWeaponClass[i].name, WeaponClass.name, true))
            {
                return i;
            }
        }
        return -1;
    }

    public Weapon CreateWeaponByID(int WeapID)
    {
        if (WeapID == GlobalConst.WEAPON_RANDOM)
        {
            WeapID = UnityEngine.Random.Range(0, AllWeaponClass.Length);
        }
        WeapID = Mathf.Min(WeapID, AllWeaponClass.Length - 1);
        // Instantiated at the origin, then deactivated below; WeaponID keeps the clamped index, so
        // an ID past the end yields the last weapon.
        UnityEngine.GameObject objWeapon = Instantiate(AllWeaponClass[WeapID], Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
        if (null != objWeapon)
        {
            var weapRet = objWeapon.GetComponent<Weapon>();
            if (null != weapRet)
            {
                weapRet.WeaponID = WeapID;
                objWeapon.SetActive(false);
                return weapRet;
            }
        }
        return null;
    }
    public Weapon CreateWeaponByName(string weaponName)
    {
        int WeapIndex = 0;
        if(0 >= weaponName.Length)
        {
            WeapIndex = GlobalConst.WEAPON_RANDOM;
        }
        else
        {
            foreach (var elem in AllWeaponClass)
            {
                // Counts entries until a name matches. With no match the index equals the array
                // length, e.g. 3 for three prefabs, and CreateWeaponByID clamps it to the last
                // one, 2.
                if (0 != string.Compare(elem.name, weaponName, true))
                    ++WeapIndex;
                else
                    break;
            }
        }
        return CreateWeaponByID(WeapIndex);
    }
    public Weapon GiveOrSpawnWeapon(ACharacter thisPawn, int weaponID)
    {
        Weapon thisWeap = MonoSingleton<FactoryWeapons>.Instance.CreateWeaponByID(weaponID);
        Weapon findWeap = thisPawn.FindWeaponType(thisWeap.WeaponClass);
        if (null != findWeap)
        {
            // If the same weapon is already held, only ammo is added and the new copy is
            // destroyed. If it is the same class with another ID, the old weapon is removed and
            // destroyed, and the new one takes its place.
            if(findWeap.WeaponID == thisWeap.WeaponID)
            {
                thisPawn.AddAmmoFromWeaponClass(thisWeap.WeaponClass, 0);
                MonoSingleton<FactoryWeapons>.Instance.DestroyWeapon(thisWeap);
                if (thisPawn.CurrWeapon != findWeap)
                {
                    thisPawn.SetCurrentWeapon(findWeap);
                }
                return findWeap;
            }
            else
            {
                thisPawn.RemoveWeapon(findWeap);
                MonoSingleton<FactoryWeapons>.Instance.DestroyWeapon(findWeap);
            }
        }
        thisWeap.InitializeComponent();
        thisPawn.AddWeapon(thisWeap);
        if (null != thisWeap && thisWeap != thisPawn.CurrWeapon)
        {
            thisPawn.SetCurrentWeapon(thisWeap);
        }
        return thisWeap;
    }

    public void DestroyWeapon(Weapon weapon)
    {
        if(null != weapon)
        {
            weapon.ResetComponent();
            Destroy(weapon.gameObject);
        }
    }
    #endregion // MEMBER METHODS DECLARED
}
