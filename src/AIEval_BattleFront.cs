using UnityEngine;

/// <summary>
/// Evaluator with a constant rating equal to its bias; it hands out a battle-front goal with a
/// fixed id and direction.
/// </summary>
public class AIEval_BattleFront : AIEvaluator
{
	protected int IDBF;

	protected bool hasReversed;

	public AIEval_BattleFront(float aBias, int bf, bool isReversed) : base(aBias)
	{
		this.IDBF = bf;
		this.hasReversed = isReversed;
	}

	public override float CalculateRating(AController aCtl)
	{
		return this.desiredBias;
	}

	public override void GiveGoal(AController aCtl)
	{
		AIAgent aIAgent = aCtl as AIAgent;
		if (null != aIAgent)
		{
			aIAgent.ThinkerPtr.AddGoal_BattleFront(this.IDBF, this.hasReversed);
		}
	}
}
