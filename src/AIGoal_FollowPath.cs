using UnityEngine;
using System.Collections.Generic;

public class AIGoal_FollowPath : AIGoalComposite {
	protected List<Vector3> followPath = null;

	public AIGoal_FollowPath(AController aCtl, List<Vector3> navPath) : base(aCtl, (int)AI_GOAL.FOLLOW_PATH) {
		followPath = navPath;
	}
	
	/// <summary>
	/// Pops one waypoint per activation. The list is consumed in place, so it must not be shared.
	/// Only the final edge uses arrive instead of seek.
	/// </summary>
	public override void Activate() {
		eStatus = E_STATE.Active;

		//get next edge to traverse
		Vector3 nextEdgeToTraverse = followPath[0];
		followPath.RemoveAt(0);

		//move on to next edge
		PushSubgoal(new AIGoal_TraverseEdge(Instigator, nextEdgeToTraverse, (0 == followPath.Count)));
	}
	
	public override E_STATE Process() {
		activateIfInactive();
		eStatus = ProcessSubgoals();

		//if this edge is complete, move on to the next one
		if((eStatus == E_STATE.Completed) && (followPath.Count > 0)) {
			Activate();
		}
		return eStatus;
	}
}
