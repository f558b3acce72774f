/*
 * Adds only an empty FixedUpdate to the inherited Weapon behaviour.
 */
using UnityEngine;

public class Weapon_Firearms : Weapon
{
	public Weapon_Firearms()
	{
	}

	public void FixedUpdate()
	{
	}
}
