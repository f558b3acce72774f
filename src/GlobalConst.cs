using UnityEngine;

/// <summary>
/// Tuning constants for physics, HUD timing, money and teams.
/// </summary>
public static class GlobalConst
{
	/// <summary>
	/// The gravity, units in pixels/second/second.
	/// </summary>
	public const float GRAVITY = 98.1f;
	/// <summary>
	/// The friction.
	/// </summary>
	public const float FRICTION = 0.15f;
	/// <summary>
	/// The ground friction.
	/// </summary>
	public const float GROUND_FRICTION = 0.9f;

	/// <summary>
	/// Smallest size the camera can get.
	/// </summary>
	public const float CAMERA_MIN_SIZE = 6.5f;

	/// <summary>
	/// How wide to make the target line at start.
	/// </summary>
	public const float TRAIL_START_WIDTH = .5f;

	/// <summary>
	/// Base knockback momentum of explosions.
	/// </summary>
	public const float BASE_EXPLOSIVE_MOMENTUM = 2000.0f;

	//
	// Static Data Spec Definition
	//
	/// <summary>
	/// Weapon ID -1 means a random weapon.
	/// </summary>
	public const int WEAPON_RANDOM = -1;
	public const int MAX_WEAPON_SCHOOLS = 3;
	public const int MODIFIER_POPUP_NUMS = 2;
	public const float TIME_AUTO_AIMING = 0.2f;

	//
	// Time Constraint.
	//
	public const float CROSSFADE_COLOR_TIME = 0.2f;
	public const float CROSSFADE_HEALTH_TIME = 0.2f;
	// HUDHealthBar
	public static readonly float REQ_SPEED = 1.3f;
	/// <summary>
	/// HUDHealthBar turns red and blinks below 30% health, yellow below 60%, and green otherwise.
	/// </summary>
	public static readonly float HEALTH_LOW_RATE    = 0.3f;
	public static readonly float HEALTH_MIDDLE_RATE = 0.6f;

	public const int MONEY_CONSTRAINT = 300;
	public const int MONEY_INIT = 0;
	public const string AMMO_UNLIMIT = "ammo unlimit";

	// Teams
	public const int TEAM_FREE2ALL = -1;
	public const int TEAM_BLUE = 0;
	public const int TEAM_RED = 1;
	public const int TEAM_NEUTRAL = 2;
}
