/*
 * Walks the agent along a navigation route's waypoints, forward or reversed, one leg at a time.
 * Each Activate plans a path from the current location to the waypoint at followIndex, advances
 * the index and pushes a FollowPath subgoal. Process reactivates after each completed leg until
 * the index reaches the end of the list. A missing path or a single-point path fails the goal.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AIGoal_BattleFrontMoved : AIGoalComposite {
	protected AIAgent aSelf = null;
	protected List<NavigationNode> followWaypos;
	protected int followIndex = 0;

	public AIGoal_BattleFrontMoved(AController aCtl, int routeId, bool isReversed) : base(aCtl, (int)AI_GOAL.BATTLE_FRONT) {
		aSelf = aCtl as AIAgent;
		followIndex = 0;
		NavigationRoute route = NavigationManager.Instance.Routes(routeId);
		if(isReversed) {
			followWaypos = route.AllReversed;
		} else {
			followWaypos = route.AllWaypos;
		}
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		RemoveAllSubgoals();

		//get next waypos
		NavigationNode nextNode = followWaypos[followIndex];

		//find best path from here to there
		List<Vector3> navPath = NavigationManager.Instance.FindBestPath(Instigator.Location, nextNode.transform.position);
		if((null != navPath) && (navPath.Count > 1)) {
			//got best navigation path, go for it!
			++followIndex;
			PushSubgoal(new AIGoal_FollowPath(Instigator, navPath));
		} else {
			eStatus = E_STATE.Failed;
		}
	}

	public override E_STATE Process() {
		activateIfInactive();
		eStatus = ProcessSubgoals();
		if((eStatus == E_STATE.Completed) && (followIndex < followWaypos.Count)) {
			Activate();
		}
		return eStatus;
	}
}
