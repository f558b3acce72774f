/*
 * A goal built from a list of subgoals, where index 0 is the one being run. PushSubgoal inserts at
 * the front so the new goal runs next, QueueSubgoal appends it to run last, and Terminate ends and
 * discards them all.
 */
using System.Collections.Generic;

using UnityEngine;

//////////////////////////////////////////////////////////////////////////
public abstract class AIGoalComposite : AIGoalBase
{
    protected List<AIGoalBase>  subGoals = new List<AIGoalBase>();
    public AIGoalComposite(AController aCtl, int aType)
        : base(aCtl, aType)
    {

    }
    public override void PushSubgoal(AIGoalBase sub)
    {
        subGoals.Insert(0, sub);
    }
    public override void Terminate()
    {
        RemoveAllSubgoals();
    }
    //////////////////////////////////////////////////////////////////////////
    public void QueueSubgoal(AIGoalBase sub)
    {
        subGoals.Add(sub);
    }
    public E_STATE ProcessSubgoals()
    {
        // Finished or failed goals at the front are terminated and dropped before the next one
        // runs. A Completed result with more goals queued is reported as Active while Failed
        // passes through, and an empty list counts as Completed.
        while (subGoals.Count > 0 && (subGoals[0].IsCompleted || subGoals[0].HasFailed))
        {
            subGoals[0].Terminate();
            subGoals.RemoveAt(0);
        }
        if (subGoals.Count > 0)
        {
            var inStatus = subGoals[0].Process();

            if (E_STATE.Completed == inStatus && subGoals.Count > 1)
            {
                return E_STATE.Active;
            }
            return inStatus;
        }
        return E_STATE.Completed;
    }
    public void RemoveAllSubgoals()
    {
        foreach (var goal in subGoals)
        {
            goal.Terminate();
        }
        subGoals.Clear();
    }

}//!< AIGoalComposite
