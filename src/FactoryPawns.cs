/*
 * Spawns player pawns and monsters from the SpawnPool on this object, picking a prefab by index
 * from AllPawnClass or AllMonsterClass, and despawns them back to it.
 */
using System;
using UnityEngine;
using PathologicalGames;

public class FactoryPawns : MonoSingleton<FactoryPawns>
{
    #region GLOBAL MEMBERS
    [HideInInspector]
    public SpawnPool thisPool;
    public GameObject[] AllPawnClass;
    public GameObject[] AllMonsterClass;
    #endregion
    #region MEMBER METHODS
    private void Awake()
    {
        thisPool = GetComponent<SpawnPool>();
    }
    public ACharacter GetPawnClass(int PawnID)
    {
        // IDs past the end are clamped to the last class; a negative ID, -1 included, is not
        // handled.
        PawnID = Mathf.Min(PawnID, AllPawnClass.Length - 1);
        return AllPawnClass[PawnID].GetComponent<ACharacter>();
    }

    public ACharacter CreatePawnByID(int PawnID, Vector3 newPos, Quaternion newRot)
    {
        if(PawnID == -1)
        {
            PawnID = UnityEngine.Random.Range(0, AllPawnClass.Length);
        }
        // -1 means a random class, and any other ID wraps around, so with four classes ID 6
        // becomes 2. The wrapped index is what is stored as AvatarID.
        PawnID = PawnID % AllPawnClass.Length;
        var objPawn = thisPool.Spawn(AllPawnClass[PawnID], newPos, newRot);
        if (null != objPawn)
        {
            var pawnRet = objPawn.GetComponent<ACharacter>();
            if (null != pawnRet)
            {
                pawnRet.AvatarID = PawnID;
                return pawnRet;
            }
        }
        return null;
    }
    public ACharacter CreateMonsterByID(int PawnID, Vector3 newPos, Quaternion newRot)
    {
        if (PawnID == -1)
        {
            PawnID = UnityEngine.Random.Range(0, AllMonsterClass.Length);
        }
        // Same choice of index as for pawns, but no AvatarID is set on the monster.
        PawnID = PawnID % AllMonsterClass.Length;
        var objTarget = thisPool.Spawn(AllMonsterClass[PawnID], newPos, newRot);
        if (null != objTarget)
        {
            return objTarget.GetComponent<ACharacter>();
        }
        return null;
    }
    public GameObject CreateByPrefab(GameObject objectPrefab, Vector3 newPos, Quaternion newRot)
    {
        // Spawns any prefab through the same pool and returns null if the pool gives nothing back.
        var objTarget = thisPool.Spawn(objectPrefab, newPos, newRot);
        if (null != objTarget)
        {
            return objTarget.gameObject;
        }
        return null;
    }
    public void Despawn(GameObject objectToDestroy)
    {
        thisPool.Despawn(objectToDestroy.transform);
    }
    #endregion // MEMBER METHODS DECLARED
}
