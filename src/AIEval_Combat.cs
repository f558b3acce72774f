using UnityEngine;

public class AIEval_Combat : AIEvaluator
{
	protected string needWeaponType;

	public AIEval_Combat(float aBias) : base(aBias)
	{
	}

	/// <summary>
	/// Rating is 0 without a target, otherwise health fraction times fire rating times bias; e.g.
	/// 0.5 * 1.4 * 1 = 0.7.
	/// </summary>
	public override float CalculateRating(AController aCtl)
	{
		// Assumes aCtl is an AIAgent; any other controller would cause a null dereference here.
		AIAgent aIAgent = aCtl as AIAgent;
		float num = 0f;
		if (aIAgent.IsTargetPresent)
		{
			float num2 = aIAgent.BotRatingHealth();
			float num3 = aIAgent.BotRatingFire();
			num = 1f * num2 * num3;
			num *= this.desiredBias;
		}
		return num;
	}

	public override void GiveGoal(AController aCtl)
	{
		AIAgent aIAgent = aCtl as AIAgent;
		aIAgent.ThinkerPtr.AddGoal_AttackTarget();
	}
}
