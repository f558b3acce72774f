/*
 * Gives a constant rating equal to its bias, and its goal sends the agent along the stored
 * battle-front route, optionally reversed.
 */
using UnityEngine;

public class AIEval_BattleFront : AIEvaluator
{
	protected int IDBF;

	protected bool hasReversed;

	public AIEval_BattleFront(float aBias, int routeId, bool isReversed) : base(aBias)
	{
		this.IDBF = routeId;
		this.hasReversed = isReversed;
	}

	public override float CalculateRating(AController aCtl)
	{
		return this.desiredBias;
	}

	public override void GiveGoal(AController aCtl)
	{
		AIAgent agent = aCtl as AIAgent;
		if (null != agent)
		{
			agent.ThinkerPtr.AddGoal_BattleFront(this.IDBF, this.hasReversed);
		}
	}
}
