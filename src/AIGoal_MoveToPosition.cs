/*
 * Plans a path from the agent's location to a fixed destination and follows it through a
 * FollowPath subgoal. A null or empty path fails, and Process then re-runs Activate, replanning
 * from the new location.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIGoal_MoveToPosition : AIGoalComposite {
	protected Vector3 destPos;
	
	public AIGoal_MoveToPosition(AController aCtl, Vector3 destination) : base(aCtl, (int)AI_GOAL.MOVE_TO_POSITION) {
		destPos = destination;
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		RemoveAllSubgoals();

		//find best path from here to there
		List<Vector3> navPath = NavigationManager.Instance.FindBestPath(Instigator.Location, destPos);
		if((null != navPath) && (navPath.Count > 0)) {
			//got best navigation path, go for it!
			PushSubgoal(new AIGoal_FollowPath(Instigator, navPath));
		} else {
			eStatus = E_STATE.Failed;
		}
	}
	
	public override E_STATE Process() {
		activateIfInactive();
		eStatus = ProcessSubgoals();
		reactivateIfFailed();
		return eStatus;
	}
}
