/*
 * While the agent has a target, either strafes beside it, seeks straight to it, or hunts for it
 * through a subgoal; with no target it completes at once. Process re-runs Activate when the
 * subgoal fails, which rolls the strafe chance again.
 */
using UnityEngine;

public class AIGoal_AttackTarget : AIGoalComposite {
	protected AIAgent aSelf = null;
	
	public AIGoal_AttackTarget(AController aCtl) : base(aCtl, (int)AI_GOAL.ATTACK_TARGET) {
		aSelf = aCtl as AIAgent;
	}
	
	public override void Activate() {
		eStatus = E_STATE.Active;
		RemoveAllSubgoals();
		if(aSelf.IsTargetPresent) {
			// Integer Random.Range excludes 100, so randThink is 0..99; a Ratio_AIStrafe of 30
			// strafes on 30 of 100 rolls when the target is shootable.
			int randThink = Random.Range(0, 100);
			if(aSelf.IsTargetShootable && (randThink < Singleton<GlobalDifficulty>.Instance.Ratio_AIStrafe)) {
				Vector3 vLocDiff = (aSelf.TargetPosition - aSelf.Location);
				bool bStrafing = false;
				Vector3 dummyVec = Vector3.zero;
				vLocDiff.y = 0.0f;
				// Stepping left is tried first; the dodge's direction flag is true only when left
				// is blocked and right is free, and the forward/back branch treats forward the
				// same way.
				if(Mathf.Abs(vLocDiff.z) > Mathf.Abs(vLocDiff.x)) { //z is close to left-or-right
					bool stepLeft = aSelf.CanStepLeft(ref dummyVec, aSelf.GParamPtr.OneStep_LeftRight);
					if(stepLeft || aSelf.CanStepRight(ref dummyVec, aSelf.GParamPtr.OneStep_LeftRight)) {
						PushSubgoal(new AIGoal_DodgeSideToSide(Instigator, false, !stepLeft));
						bStrafing = true;
					}
				} else {
					bool stepForward = aSelf.CanStepForward(ref dummyVec, aSelf.GParamPtr.OneStep_ForwardBack);
					if(stepForward || aSelf.CanStepBack(ref dummyVec, aSelf.GParamPtr.OneStep_ForwardBack)) {
						PushSubgoal(new AIGoal_DodgeSideToSide(Instigator, true, !stepForward));
						bStrafing = true;
					}
				}
				// With no free step either way, the agent seeks directly to the target's position
				// instead.
				if(false == bStrafing) {
					PushSubgoal(new AIGoal_SeekToPos(Instigator, aSelf.TargetPosition));
				}
			} else {
				PushSubgoal(new AIGoal_HuntTarget(Instigator));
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
