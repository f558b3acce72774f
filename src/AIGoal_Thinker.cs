/*
 * Top-level thinker that offers helpers to add goals and evaluators. Most AddGoal methods act only
 * when no goal of that kind is present, and then clear all subgoals before pushing the new one, so
 * the agent pursues one such goal at a time. The MoveToPosition helpers queue or push without any
 * check.
 */
using UnityEngine;
using System;

public class AIGoal_Thinker : AIGoal_Think {
	public AIGoal_Thinker(AController aCtl) : base(aCtl, (int)E_GOALTYPE.THINK) {
	}
		
	public void QueueGoal_MoveToPosition(Vector3 pos)	{
		QueueSubgoal(new AIGoal_MoveToPosition(Instigator, pos));
	}
	
	public void AddGoal_MoveToPosition(Vector3 pos)	{
		PushSubgoal(new AIGoal_MoveToPosition(Instigator, pos));
	}

	public void AddGoal_Wander() {
		if(IsNotPresent(AI_GOAL.WANDER)) {
			RemoveAllSubgoals();
			PushSubgoal(new AIGoal_Wander(Instigator));
		}
	}

	public void AddGoal_FollowTarget() {
		if(IsNotPresent(AI_GOAL.FOLLOW_TARGET)) {
			RemoveAllSubgoals();
			PushSubgoal(new AIGoal_FollowTarget(Instigator));
		}
	}

	public void AddGoal_Explore() {
		if(IsNotPresent(AI_GOAL.FREE_EXPLORE)) {
			RemoveAllSubgoals();
			PushSubgoal(new AIGoal_FreeExplore(Instigator));
		}
	}

	/// <summary>
	/// Inserts at index 0 with a random bias between 0.5 and 1.5, so the battle-front evaluator
	/// comes first in EvalList.
	/// </summary>
	public void PushEval_BattleFront(int routeId, bool isReversed) {
		const float minWobble = 0.5f;
		const float maxWobble = 1.5f;
		float randWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		EvalList.Insert(0, new AIEval_BattleFront(randWobble, routeId, isReversed));
	}

	public void AddGoal_BattleFront(int routeId, bool isReversed) {
		if(IsNotPresent(AI_GOAL.BATTLE_FRONT)) {
			RemoveAllSubgoals();
			PushSubgoal(new AIGoal_BattleFrontMoved(Instigator, routeId, isReversed));
		}
	}

	public void AddGoal_AttackTarget() {
		if(IsNotPresent(AI_GOAL.ATTACK_TARGET)) {
			RemoveAllSubgoals();
			PushSubgoal(new AIGoal_AttackTarget(Instigator));
		}
	}
}
