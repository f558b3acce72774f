using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no logic; any magazine display is handled elsewhere.
/// </summary>
public class HUDWeaponMag : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
