/*
 * Picks a random waypoint, plans a path there and follows it. It fails when no path of at least
 * two points exists. currNavPos is only picked while null, so reactivating heads for the same
 * waypoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIGoal_FreeExplore : AIGoalComposite {
	protected Waypos currNavPos;

	public AIGoal_FreeExplore(AController aCtl) : base(aCtl, (int)AI_GOAL.FREE_EXPLORE) {
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		RemoveAllSubgoals();
		if(null == currNavPos) {
			currNavPos = Waypos.FindRandomWaypos(currNavPos);
		}

		//find best path from here to there
		List<Vector3> navPath = NavigationManager.Instance.FindBestPath(Instigator.Location, currNavPos.transform.position);
		if((null != navPath) && (navPath.Count > 1)) {
			//got best navigation path, go for it!
			PushSubgoal(new AIGoal_FollowPath(Instigator, navPath));
		} else {
			eStatus = E_STATE.Failed;
		}
	}

	public override E_STATE Process() {
		activateIfInactive();
		eStatus = ProcessSubgoals();
		return eStatus;
	}
}
