/*
 * Moves the agent to the target's recorded position, choosing by squared 2D distance: done within
 * 0.1, a direct seek within 1, and a planned path beyond that. A failed subgoal reactivates the
 * goal, which re-reads the recorded position.
 */
using UnityEngine;

public class AIGoal_FollowTarget : AIGoalComposite {
	protected AIAgent aSelf = null;

	public AIGoal_FollowTarget(AController aCtl) : base(aCtl, (int)AI_GOAL.FOLLOW_TARGET) {
		aSelf = aCtl as AIAgent;
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		RemoveAllSubgoals();
		if(aSelf.IsTargetPresent) {
			Vector3 recPos = aSelf.TargetRecordedPosition;
			float sqDistance = (recPos - aSelf.Location).SizeSquared2D();
			if(0.1f >= sqDistance) {
				eStatus = E_STATE.Completed;
			} else if(1.0f >= sqDistance) {
				PushSubgoal(new AIGoal_SeekToPos(Instigator, recPos));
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
		reactivateIfFailed();
		return eStatus;
	}

	public override void Terminate() {
		eStatus = E_STATE.Completed;
		RemoveAllSubgoals();
	}
}
