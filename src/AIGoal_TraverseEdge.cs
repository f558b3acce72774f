using UnityEngine;

public class AIGoal_TraverseEdge : AIGoalBase {
	protected Vector3 destPos = Vector3.zero;
	protected float timeToReachPos;
	protected float timeStart;
	protected AIAgent aSelf = null;
	protected bool bLastEdgeInPath;
	
	public AIGoal_TraverseEdge(AController aCtl, Vector3 tarPos, bool lastEdge) : base(aCtl, (int)AI_GOAL.TRAVERSE_EDGE) {
		destPos = tarPos;
		aSelf = (aCtl as AIAgent);
		bLastEdgeInPath = lastEdge;
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		timeStart = Time.time;

		//calculate the time required to reach the desired position at the current speed
		timeToReachPos = aSelf.CalculateTimeToReachPosition(destPos);
		// Allows 2.73 times the estimated travel time before the edge counts as failed.
		timeToReachPos *= 2.73f; //add some fudging

		//activate the appropriate behavior
		aSelf.BehaviorPtr.TargetPos = destPos;
		// Mid-path edges seek at full speed. The last edge uses arrive so the bot slows to a stop.
		if(!bLastEdgeInPath) {
			aSelf.BehaviorPtr.SeekOn = true;
		} else {
			aSelf.BehaviorPtr.ArriveOn = true;
		}
	}

	public override E_STATE Process() {
		//if status is inactive, call activate()
		activateIfInactive();

		//test to see if Bot has reached waypoint or run out of time
		float timeRun = Time.time - timeStart;
		if(timeRun > timeToReachPos) {
			aSelf.StopMovement();
			eStatus = E_STATE.Failed;
		} else { 
			//test for bot at destination
			if(((Instigator.Location - destPos)).SizeSquared2D() <= 0.1f) {
				aSelf.StopMovement();
				eStatus = E_STATE.Completed;
			}
		}
		return eStatus;
	}
	
	public override void Terminate() {
		aSelf.BehaviorPtr.SeekOn = false;
		aSelf.BehaviorPtr.ArriveOn = false;
	}
}
