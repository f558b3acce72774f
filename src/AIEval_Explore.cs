/*
 * Rates exploring at a fixed low desire of 0.05 times the bias. When chosen, it gives a soldier an
 * explore goal or a wander goal, depending on the difficulty setting, and gives any other agent a
 * wander goal.
 */
using UnityEngine;

public class AIEval_Explore : AIEvaluator {
	protected string needWeaponType = null;

	public AIEval_Explore(float aBias) : base(aBias) {
	}

	public override float CalculateRating(AController aCtl) {
		return (0.05f * desiredBias);
	}

	public override void GiveGoal(AController aCtl) {
		AIAgent agent = aCtl as AIAgent;
		AISoldier soldier = aCtl as AISoldier;
		if(null != soldier) {
			if(Singleton<GlobalDifficulty>.Instance.Enable_AIExplore) {
				soldier.ThinkerPtr.AddGoal_Explore();
			} else {
				soldier.ThinkerPtr.AddGoal_Wander();
			}
		} else {
			agent.ThinkerPtr.AddGoal_Wander();
		}
	}
}
