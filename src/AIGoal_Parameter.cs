/*
 * Holds per-agent tuning defaults; the goals here read the step lengths and Wander_Radius through
 * GParamPtr.
 */
using UnityEngine;

public class AIGoal_Parameter : AIGoalParameter {
	public bool IsBoss = false;
	public bool IsElite = false;
	public bool bShouldDropAmmo = false;

	/// <summary>
	/// Step lengths are the distances AttackTarget and DodgeSideToSide pass to the CanStep checks.
	/// </summary>
	public float OneStep_LeftRight = 1.0f;
	public float OneStep_ForwardBack = 1.0f;
	public float Aggressive= 50.0f; // 0(Cowardly) ~ 100(Aggressive)

	public float FieldOfView = 180.0f;
	public float ReactionTime = 0.2f;
	public float AimPersistance = 1.0f;

	public int TimePS_Vision = 4;
	public int TimePS_Weapons = 1;
	public int TimePS_Targeting = 2;
	public int TimePS_Arbitration = 1;
	public int TimePS_ModifyWeapon = 1;
	public int TimePS_UsedSkill = 1;

	public bool EnablePS_Vision = true;
	public bool EnablePS_Weapons = true;
	public bool EnablePS_Targeting = true;
	public bool EnablePS_Arbitration = true;
	public bool EnablePS_ModifyWeapon = true;
	public bool EnablePS_UsedSkill = true;

	/// <summary>
	/// Wander_Radius is the length of the random offset AIGoal_Wander adds to the agent's location,
	/// so with 2.0 each wander move targets a point 2 units away.
	/// </summary>
	public float Wander_Radius = 2.0f;
	public float Separation_MinRange = 2.0f;
	public float Separation_MaxRange = 2.0f;

	public bool bShouldDropHealth = true;
	public float DropAmmo_Factor = 100.0f;
	public float DropHealth_Factor = 100.0f;
	public AIGoal_Parameter() : base() {
	}
}
