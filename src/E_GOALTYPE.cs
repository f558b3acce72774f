/*
 * Lists goal kinds as an enum whose members are numbered implicitly, starting from THINK at zero.
 */
using UnityEngine;

public enum E_GOALTYPE
{
    THINK,

    EXPLORE,
    FOLLOW_PATH,
    TRAVERSE_EDGE,

    SEEK_TO_POSITION,
    MOVE_TO_POSITION,
    ARRIVE_AT_POSITION,
    WANDER,
    PICKUP_ITEM,
    NEGOTIATE_DOOR,
    STRAFE,

    HUNT_TARGET,
    ATTACK_TARGET,
    FOLLOW_TARGET,

    SAY_PHRASE,
    ADJUST_RANGE,

    /// <summary>
    /// Implicitly 16; inserting members above shifts it.
    /// </summary>
    BATTLEFRONT_MOVED
}
