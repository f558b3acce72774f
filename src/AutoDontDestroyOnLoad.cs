/*
 * Keeps this object alive across scene loads by marking it in Awake.
 */
using UnityEngine;

public class AutoDontDestroyOnLoad : MonoBehaviour
{
	public AutoDontDestroyOnLoad()
	{
	}

	private void Awake()
	{
		Object.DontDestroyOnLoad(this);
	}
}
