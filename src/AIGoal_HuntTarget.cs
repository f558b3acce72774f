/*
 * Searches for a target that is out of sight by moving to its last recorded position. It explores
 * freely instead when that position is near zero or already reached. Process completes as soon as
 * the target is back in the field of view, whatever the subgoal's state.
 */
using UnityEngine;

public class AIGoal_HuntTarget : AIGoalComposite {
	protected AIAgent aSelf = null;
	protected Waypos currNavPos;

	public AIGoal_HuntTarget(AController aCtl) : base(aCtl, (int)AI_GOAL.FREE_EXPLORE) {
		aSelf = aCtl as AIAgent;
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		RemoveAllSubgoals();
		if(aSelf.IsTargetPresent) {
			Vector3 recPos = aSelf.TargetRecordedPosition;
			if(recPos.IsNearlyZero() || (0.1f >= (recPos - aSelf.Location).SizeSquared2D())) {
				PushSubgoal(new AIGoal_FreeExplore(Instigator));
			} else {
				PushSubgoal(new AIGoal_MoveToPosition(Instigator, recPos));
			}
		} else {
			eStatus = E_STATE.Completed;
		}
	}

	public override E_STATE Process() {
		activateIfInactive();
		eStatus = ProcessSubgoals();

		//if found my target again, switch back to attacking
		if(aSelf.IsTargetWithinFOV) {
			eStatus = E_STATE.Completed;
		}
		return eStatus;
	}

	public override void Terminate() {
		eStatus = E_STATE.Completed;
		RemoveAllSubgoals();
	}
}
