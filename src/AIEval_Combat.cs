/*
 * Rates combat as health rating times fire rating times bias, and zero without a target. For
 * example, 0.5 health and 0.8 fire with bias 1 gives 0.4. Its goal is attacking the current
 * target.
 */
using UnityEngine;

public class AIEval_Combat : AIEvaluator
{
	protected string needWeaponType;

	public AIEval_Combat(float aBias) : base(aBias)
	{
	}

	public override float CalculateRating(AController aCtl)
	{
		AIAgent agent = aCtl as AIAgent;
		float rating = 0f;
		if (agent.IsTargetPresent)
		{
			float healthRating = agent.BotRatingHealth();
			float fireRating = agent.BotRatingFire();
			rating = 1f * healthRating * fireRating;
			rating *= this.desiredBias;
		}
		return rating;
	}

	public override void GiveGoal(AController aCtl)
	{
		AIAgent agent = aCtl as AIAgent;
		agent.ThinkerPtr.AddGoal_AttackTarget();
	}
}
