using UnityEngine;

public class AIGoal_SeekToPos : AIGoalBase {
	protected Vector3 destPos = Vector3.zero;
	protected float timeToReachPos;
	protected float timeStart;
	protected AIAgent aSelf = null;
	
	public AIGoal_SeekToPos(AController aCtl, Vector3 tarPos) : base(aCtl, (int)AI_GOAL.SEEK_POS) {
		destPos = tarPos;
		aSelf = (aCtl as AIAgent);
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		timeStart = Time.time;

		//calculate the time required to reach the desired position at the current speed
		timeToReachPos = aSelf.CalculateTimeToReachPosition(destPos);
		// Adds a fixed 2.73 seconds of slack. TraverseEdge multiplies by 2.73 instead.
		timeToReachPos += 2.73f; //fudge

		//activate the seek behavior
		aSelf.BehaviorPtr.TargetPos = destPos;
		aSelf.BehaviorPtr.SeekOn = true;
	}

	public override E_STATE Process() {
		activateIfInactive();
		//if the Bot has run out of time then quit
		float timeRun = Time.time - timeStart;
		// Running past the time budget fails the goal, so a stuck bot does not seek forever.
		if(timeRun > timeToReachPos) {
			aSelf.StopMovement();
			eStatus = E_STATE.Failed;
		} else {
			//test for bot at destination
			if(0.1f >= (Instigator.Location - destPos).SizeSquared2D()) {
				aSelf.StopMovement();
				eStatus = E_STATE.Completed;
			}
		}
		return eStatus;
	}
	
	public override void Terminate() {
		aSelf.StopMovement();
		aSelf.BehaviorPtr.SeekOn = false;
		aSelf.BehaviorPtr.ArriveOn = false;
		eStatus = E_STATE.Completed;
	}
}
