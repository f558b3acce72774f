/*
 * Links one controller to one ATargetable and relays combat events between controllers: who
 * damaged the pawn last, who killed it, and which hits to credit. Possess breaks any old link on
 * both sides before calling PossessedBy. Team checks treat TEAM_FREE2ALL as no team at all. Awake
 * must run before Location, Rotation or PlayOneAudio, because they read the transform cached
 * there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////////////////////////////////
public class AController : MonoEnhance
{
    #region Field
    protected AIGoalParameter goalParameter = null;
    protected Transform cachedTransform = null;
    private AudioSource OnlyAudioSource;
    //////////////////////////////////////////////////////////////////////////
    public ATargetable      ControllTarget {
        get; protected set;
    }
    public bool IsLocalControll
    {
        get; set;
    }
    public AController      LastDamager { get; set; }
    public AController      LastKiller { get; set; }
    public AController      OwnerInstigator { get; set; }
    public string           AiName
    {
        get;
        set;
    }
    public int              AiTeam
    {
        get;
        set;
    }
    public int              DropMoneys
    {
        get;set;
    }
    public bool             IsPauseAI
    {
        get;
        set;
    }
    #endregion
    #region Property
    public bool IsAlive
    {
        get
        {
            // Without a target the controller counts as dead.
            return null == ControllTarget ? false : ControllTarget.IsAlive;
        }
    }
    //////////////////////////////////////////////////////////////////////////
    public Vector3 Location
    {
        get { return cachedTransform.position; }
        set { cachedTransform.position = value; }
    }
    public Quaternion Rotation
    {
        get
        {
            return cachedTransform.rotation;
        }
    }
    #endregion

    //////////////////////////////////////////////////////////////////////////
    public virtual void Awake()
    {
        goalParameter = GetComponent<AIGoalParameter>();
        OnlyAudioSource = GetComponent<AudioSource>();
        cachedTransform = transform;

        // A new controller starts in the free-for-all team and is not locally controlled.
        AiTeam = GlobalConst.TEAM_FREE2ALL;
        IsLocalControll = false;

        LastKiller = null;
        LastDamager = null;
    }
    public virtual void Respawn()
    {
        // Respawn resumes the AI that NotifyPawnDied paused and forgets the previous fight.
        IsPauseAI = false;
        LastKiller = null;
        LastDamager = null;
        OwnerInstigator = null;
    }
    
    //////////////////////////////////////////////////////////////////////////
    public virtual void Possess(ATargetable inTarget)
    {
        if (null != inTarget)
        {
            // UnPossess the old targetable, If Has.
            if (null != ControllTarget && ControllTarget != inTarget)
            {
                this.UnPossess();
            }
            // UnPossess the targetable from older controller, If Has.
            if (null != inTarget.Controller)
            {
                // The old controller's UnPossess calls inTarget.UnPossessed, which clears the
                // target's Controller; PossessedBy then sets it to this one, so this order must
                // hold.
                inTarget.Controller.UnPossess();
            }
            // Proceed Possess
            inTarget.PossessedBy(this);
            ControllTarget = inTarget;
        }
    }
    public virtual void UnPossess()
    {
        if (null != ControllTarget)
        {
            ControllTarget.UnPossessed();
            ControllTarget = null;
        }
    }
    //////////////////////////////////////////////////////////////////////////
    protected virtual int dropRandom_Money()
    {
        // Needs an AIGoalParameter on the same object. The int overload of Random.Range excludes
        // the maximum, so the defaults 1 and 10 give 1 to 9.
        return UnityEngine.Random.Range(goalParameter.DropMoney_Min, goalParameter.DropMoney_Max);
    }
    //////////////////////////////////////////////////////////////////////////
    protected bool isValidTarget(AController otherCtl)
    {
        // A target is valid only if it is another controller with a living pawn outside this team.
        return (null != otherCtl
                && this != otherCtl
                && null != otherCtl.ControllTarget
                && otherCtl.IsAlive
                && !otherCtl.IsSameTeam(this));
    }
    public bool IsSameTeam(AController otherCtl)
    {
        // Two controllers share a team only when their equal team id is not TEAM_FREE2ALL, so
        // free-for-all controllers are enemies of everyone, other free-for-all controllers
        // included.
        return (otherCtl.AiTeam != GlobalConst.TEAM_FREE2ALL && otherCtl.AiTeam == this.AiTeam);
    }
    public bool IsSameTeam(int TeamID)
    {
        return (TeamID != GlobalConst.TEAM_FREE2ALL && TeamID == this.AiTeam);
    }
    //////////////////////////////////////////////////////////////////////////
    public virtual void NotifyPawnKilled(AController dmgKilled)
    {

    }
    public virtual void NotifyPawnDied(AController dmgKiller)
    {
        // Death pauses this AI until Respawn, and the killer, if any, is told through
        // NotifyPawnKilled.
        IsPauseAI = true;
        LastKiller = dmgKiller;
        if (null != LastKiller)
        {
            LastKiller.NotifyPawnKilled(this);
        }
    }
    // Give Damage to The Target
    public virtual void NotifyHitTarget(int dmgAmount, GameObject dmgTarget)
    {

    }
    // Actual Takedamage
    public virtual void NotifyTakeDamage(int dmgAmount, GameObject dmgInstigator)
    {
        // The hit is credited to the controller that last damaged this one. The pawn sets
        // LastDamager before it calls this in TakeDamage, so this is the current attacker.
        if (null != LastDamager)
        {
            LastDamager.NotifyHitTarget(dmgAmount, this.gameObject);
        }
    }
    public virtual int NotifyActualDamage(int dmgAmount, GameObject dmgInstigator, Vector3 hitLoc)
    {
        // This base hook passes damage through unchanged; ATargetable.calcActualDamage calls it
        // before BeDamageMultiply is applied.
        return dmgAmount;
    }
    public void PlayOneAudio(AudioClip clip, float volumeScale)
    {
        if (null != OnlyAudioSource)
        {
            // Uses this object's AudioSource when there is one, and otherwise plays the clip at
            // Location.
            OnlyAudioSource.PlayOneShot(clip, volumeScale);
        }
        else
        {
            AudioSource.PlayClipAtPoint(clip, Location, volumeScale);
        }
    }
}//!< AController
