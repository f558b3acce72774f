/*
 * Defines an ATargetable subtype that adds no members or behaviour of its own.
 */
using UnityEngine;

public class Obstacle : ATargetable
{

}
