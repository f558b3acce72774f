using UnityEngine;

/// <summary>
/// Values are grouped by tens: fire settings from 10, magazine from 20, projectile from 30. Keep
/// new entries inside their group.
/// </summary>
public enum EWEAPON_ATTRIB
{
    // Damage
    HIT_DAMAGE = 1, 

    // Zoom Scale
    ZOOM_SCALE = 2,

    // Weapon Range
    FIRE_RANGE = 10,

    // Fire Interval
    FIRE_INTERVAL = 11, 

    // Fire Accuracy
    FIRE_ACCURACYS = 12, 


    // Ammo Consumed Per Shot
    FIRE_AMMO_CONSUME = 13, 

    // Fire Multiple Count
    FIRE_MULTIPLE_COUNT = 14,

    // Magazine Size
    MAGAZINE_SIZE = 20, 

    // Spare Magazine Size
    MAGAZINE_SPARE_SIZE = 21,

    // Magazine Reload Speed
    MAGAZINE_RELOAD_SPEED = 22,

    // Projectile Speed
    PROJECTILE_SPEED = 30, 

    // Projectile Max Speed
    PROJECTILE_MAXSPEED = 31
}

/// <summary>
/// Values are explicit and not in declaration order, so the numbers, not the order, identify each
/// bullet kind.
/// </summary>
public enum EWEAPON_BULLETS
{
    INTERVAL = 1, ACCURACYS = 2, RANGE = 3,

    STRONGERS = 14,

    MULTIPLIER = 11, 

    ROCKET_POWERED = 15, 

    HEAVY = 10,

    HOMING = 20, BOUNCY = 21, THROUGH = 22, EXPLODE = 23,

    KICKBACK = 24, PELLET_SHOT = 25, PEOPLE_HIT_BOUNCE = 26, 

    TWOTAP = 12,
    TRIPLETAP = 13,

    ALPHA = 30, OMEGA = 31, METRONOME = 32, 

    ANGRY = 40, SCATTERSHOT = 42, CRUTCH = 41,
    
}
