/*
 * Moves the agent a fixed distance in a drifting random direction. Each Activate adds a random
 * point in the unit circle to WanderTarget, normalizes the sum, scales it to Wander_Radius and
 * moves there. WanderTarget persists, so each new heading keeps part of the last one.
 */
using UnityEngine;

public class AIGoal_Wander : AIGoalComposite {
	protected AIAgent aSelf = null;
	protected Vector3 WanderTarget = Vector3.zero;

	public AIGoal_Wander(AController aCtl) : base(aCtl, (int)AI_GOAL.WANDER) {
		aSelf = aCtl as AIAgent;
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		RemoveAllSubgoals();

		Vector2 randVec = UnityEngine.Random.insideUnitCircle;
		WanderTarget.x += randVec.x;
		WanderTarget.z += randVec.y;
		// Example with radius 2: a stored (2,0,0) plus (0,0,1) normalizes to about (0.89,0,0.45)
		// and scales to (1.79,0,0.89).
		WanderTarget.Normalize();
		WanderTarget *= aSelf.GParamPtr.Wander_Radius;

		Vector3 destPos = aSelf.Location + WanderTarget;
		PushSubgoal(new AIGoal_MoveToPosition(Instigator, destPos));
	}
	
	public override E_STATE Process() {
		activateIfInactive();
		eStatus = ProcessSubgoals();
		reactivateIfFailed();
		return eStatus;
	}
}
