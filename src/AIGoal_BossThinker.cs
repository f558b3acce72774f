/*
 * Thinker subclass that adds no behavior beyond the base constructor.
 */
using UnityEngine;

public class AIGoal_BossThinker : AIGoal_Thinker {
	public AIGoal_BossThinker(AController aCtl) : base(aCtl) {
	}

	protected void initializeEvaluator() {
	}
}
