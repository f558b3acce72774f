using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Put beside FactoryWeapons, which calls InitializeCached in its Awake, before it makes any
/// weapon. The pool holds, per prefab, spare copies kept for reuse; InitializeCached gives it an
/// empty cache for the scene. The factory makes and destroys its weapons itself, so nothing is
/// cached yet and the call only has to leave the pool ready.
/// </summary>
public class PoolManager : MonoBehaviour
{
    #region Fields

    protected Dictionary<GameObject, List<GameObject>> cachedObjects;

    #endregion

    #region Processors

    public void InitializeCached()
    {
        cachedObjects = new Dictionary<GameObject, List<GameObject>>();
    }

    #endregion
}
