/*
 * On Awake, instantiates the spawn pool prefab at the origin unless a GameObject named SpawnPool
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelLoader : MonoBehaviour {
	
	[SerializeField]
	private GameObject spawnPoolPrefab;

	void Awake()
	{
        // Create SpawnPool if not found.
		if (null == GameObject.Find ("SpawnPool")) {
			Instantiate (spawnPoolPrefab, Vector3.zero, Quaternion.identity);
		}
	}
	
}
