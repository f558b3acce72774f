// Stand-in for the PathologicalGames PoolManager package's SpawnPool: a component that keeps the
// copies it made of each prefab and hands out a despawned (inactive) copy before making a new one.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        #region Members
        /// <summary>
        /// Every copy made so far, by the prefab it was made from.
        /// </summary>
        protected readonly Dictionary<GameObject, List<Transform>> spawnedByPrefab = new Dictionary<GameObject, List<Transform>>();

        /// <summary>
        /// Copies handed back through Despawn and waiting for reuse.
        /// </summary>
        protected readonly HashSet<Transform> despawned = new HashSet<Transform>();
        #endregion

        #region Methods
        /// <summary>
        /// Places a despawned copy of the prefab, or a new one, at pos and rot, activates it and
        /// returns its Transform. Copies stay root scene objects, so a scene load clears them like
        /// any other scene object; destroyed copies are dropped from the pool.
        /// </summary>
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            if (null == prefab)
            {
                return null;
            }

            List<Transform> copies;
            if (!spawnedByPrefab.TryGetValue(prefab, out copies))
            {
                copies = new List<Transform>();
                spawnedByPrefab.Add(prefab, copies);
            }
            copies.RemoveAll(x => null == x);
            despawned.RemoveWhere(x => null == x);

            Transform inst = null;
            foreach (var x in copies)
            {
                if (despawned.Contains(x) && !x.gameObject.activeSelf)
                {
                    inst = x;
                    break;
                }
            }

            if (null != inst)
            {
                despawned.Remove(inst);
                inst.position = pos;
                inst.rotation = rot;
                inst.gameObject.SetActive(true);
                return inst;
            }

            GameObject go = Instantiate(prefab, pos, rot);
            if (null == go)
            {
                return null;
            }
            inst = go.transform;
            copies.Add(inst);
            if (!go.activeSelf)
            {
                go.SetActive(true);
            }
            return inst;
        }

        /// <summary>
        /// Deactivates the object and keeps it for reuse when it is one of this pool's copies;
        /// any other object is only deactivated.
        /// </summary>
        public void Despawn(Transform instance)
        {
            if (null == instance)
            {
                return;
            }
            instance.gameObject.SetActive(false);
            foreach (var copies in spawnedByPrefab.Values)
            {
                if (copies.Contains(instance))
                {
                    despawned.Add(instance);
                    return;
                }
            }
        }
        #endregion
    }
}
