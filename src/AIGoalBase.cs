/*
 * Base state machine for AI goals. Each goal holds an integer type, the controller that owns it
 * and one of four states, starting Inactive. Subclasses supply Process, Activate and Terminate.
 * AIGoal_Think's Process calls activateIfInactive first so activation happens lazily, and
 * reactivateIfFailed returns a failed goal to Inactive so a later Process can restart it.
 */
using System;

//////////////////////////////////////////////////////////////////////////
public abstract class AIGoalBase
{
    protected AController   Instigator;
    protected int           eType;
    protected E_STATE       eStatus;

    public AIGoalBase(AController aCtl, int aType)
    {
        Instigator = aCtl;
        eType = aType;
        eStatus = E_STATE.Inactive;
    }

    //////////////////////////////////////////////////////////////////////////
    public int Type
    {
        get { return eType; }
    }
    public bool IsActive
    {
        get { return E_STATE.Active == eStatus; }
    }
    public bool IsInactive
    {
        get { return E_STATE.Inactive == eStatus; }
    }
    public bool IsCompleted
    {
        get { return E_STATE.Completed == eStatus; }
    }
    public bool HasFailed
    {
        get { return E_STATE.Failed == eStatus; }
    }
    //////////////////////////////////////////////////////////////////////////
    public virtual void PushSubgoal(AIGoalBase sub){ }
    //////////////////////////////////////////////////////////////////////////
    protected void activateIfInactive()
    {
        if (IsInactive)
        {
            Activate();
        }
    }
    protected void reactivateIfFailed()
    {
        if (HasFailed)
        {
            // Resetting to Inactive rather than Active lets the next activateIfInactive run
            // Activate again.
            eStatus = E_STATE.Inactive;
        }
    }
    //////////////////////////////////////////////////////////////////////////
    public enum E_STATE : int
    {
        Inactive,
        Active,
        Completed,
        Failed,
    }

    public abstract E_STATE Process();
    public abstract void Activate();
    public abstract void Terminate();

}//!< AIGoalBase
