/*
 * A Weapon subclass adding no members, so Weapon supplies everything.
 */
using UnityEngine;

public class Weapon_Pistol : Weapon
{
}
