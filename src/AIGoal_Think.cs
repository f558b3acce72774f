/*
 * Top-level goal that picks what an AI does. Activation runs Evaluator, whose winning evaluator
 * gives a goal. Process then runs the subgoals and drops back to Inactive when they end, so the
 * next Process evaluates again.
 */
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////////
public abstract class AIGoal_Think : AIGoalComposite
{
    public AIGoal_Think(AController aCtl, int aType)
        : base(aCtl, aType)
    {
        EvalList = new List<AIEvaluator>();
    }
    public List<AIEvaluator>    EvalList
    {
        get; protected set;
    }
    //////////////////////////////////////////////////////////////////////////
    public bool IsNotPresent(int gType)
    {
        // Checks only the front subgoal, so a matching goal further back still counts as not
        // present.
        if (subGoals.Count > 0)
        {
            return !(subGoals[0].Type == gType);
        }
        return true;
    }
    public void Evaluator()
    {
        AIEvaluator bestEval = null;
        double bestScore = 0;

        foreach (var evaluator in EvalList)
        {
            double score = evaluator.CalculateRating(Instigator);
            // bestScore starts at 0 and ties use >=, so a later evaluator wins a tie and a score
            // of 0 can win, but a negative score never does.
            if (score >= bestScore)
            {
                bestScore = score;
                bestEval = evaluator;
            }
        }

        if (null != bestEval)
        {
            bestEval.GiveGoal(Instigator);
        }
    }
    public override E_STATE Process()
    {
        activateIfInactive();

        E_STATE subgoalStatus = ProcessSubgoals();
        if (subgoalStatus == E_STATE.Completed || subgoalStatus == E_STATE.Failed)
        {
            eStatus = E_STATE.Inactive;
        }
        return eStatus;
    }
    public override void Activate()
    {
        Evaluator();
        eStatus = E_STATE.Active;
    }
}
