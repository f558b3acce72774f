/*
 * Steps the agent one step at a time through the seek behavior: forward/back when bZAxis is set,
 * otherwise left/right. Activate picks the step from bClockwise; when that side is blocked it
 * flips bClockwise and stays Inactive, so the next Process tries the other side. The goal
 * completes once the target leaves the field of view.
 */
using UnityEngine;

public class AIGoal_DodgeSideToSide : AIGoalBase {
	protected AIAgent aSelf = null;
	protected Vector3 strafeTarget;
	protected bool bZAxis = false;
	protected bool bClockwise = false;

	public AIGoal_DodgeSideToSide(AController aCtl, bool isZAxis, bool isClockwise) : base(aCtl, (int)AI_GOAL.ATTACK_TARGET) {
		aSelf = aCtl as AIAgent;
		bZAxis = isZAxis;
		bClockwise = isClockwise;
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
		aSelf.BehaviorPtr.SeekOn = true;
		if(bZAxis) {
			float stepLength = aSelf.GParamPtr.OneStep_ForwardBack;
			// Clockwise means stepping back on this axis and right on the other.
			if(bClockwise && aSelf.CanStepBack(ref strafeTarget, stepLength)) {
				aSelf.BehaviorPtr.TargetPos = strafeTarget;
			} else if(!bClockwise && aSelf.CanStepForward(ref strafeTarget, stepLength)) {
				aSelf.BehaviorPtr.TargetPos = strafeTarget;
			} else {
				bClockwise = !bClockwise;
				eStatus = E_STATE.Inactive;
			}
		} else {
			float stepLength = aSelf.GParamPtr.OneStep_LeftRight;
			if(bClockwise && aSelf.CanStepRight(ref strafeTarget, stepLength)) {
				aSelf.BehaviorPtr.TargetPos = strafeTarget;
			} else if(!bClockwise && aSelf.CanStepLeft(ref strafeTarget, stepLength)) {
				aSelf.BehaviorPtr.TargetPos = strafeTarget;
			} else {
				bClockwise = !bClockwise;
				eStatus = E_STATE.Inactive;
			}
		}
	}

	public override E_STATE Process() {
		activateIfInactive();

		//check if we still need to stay parallel to AI Target
		if(!aSelf.IsTargetWithinFOV) {
			eStatus = E_STATE.Completed;
		}
		else if(0.1f >= (strafeTarget - Instigator.Location).SizeSquared2D()) {
			// Within a squared distance of 0.1 (about 0.32 units) of the step target, going
			// Inactive makes the next Process call Activate again, stepping the same way until
			// blocked.
			eStatus = E_STATE.Inactive;
		}

		return eStatus;
	}

	public override void Terminate() {
		aSelf.BehaviorPtr.SeekOn = false;
	}
}
