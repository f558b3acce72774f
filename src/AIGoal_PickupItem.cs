/*
 * Sets itself Active and ignores its target position; Process only returns the status.
 */
using UnityEngine;

public class AIGoal_PickupItem : AIGoalComposite {
	public AIGoal_PickupItem(AController aCtl, Vector3 tarPos) : base(aCtl, (int)AI_GOAL.PICKUP_ITEM) {
	}

	public override void Activate() {
		eStatus = E_STATE.Active;
	}
	
	public override E_STATE Process() {
		return eStatus;
	}
}
