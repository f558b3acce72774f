/*
 * Rates a controller with CalculateRating; the winning evaluator assigns a goal through GiveGoal.
 */
using UnityEngine;

public abstract class AIEvaluator
{
    protected float   desiredBias;
    public AIEvaluator(float aBias)
    {
        desiredBias = aBias;
    }
    public abstract float CalculateRating(AController aCtl);
    public abstract void GiveGoal(AController aCtl);
}//!< AIEvaluator
