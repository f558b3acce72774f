/*
 * A timed boost: using it raises movement speed and damage dealt by 0.5, lowers damage taken by
 * 0.5 and shows a speed trail, and all of it is undone when TimeDuration runs out or the pawn
 * dies.
 */
using UnityEngine;

public class Skill_Analeptic : SkillComponent
{
    [SerializeField]
    protected TrailRenderer trailSpeed;

    protected float timeElapsed;

    [SerializeField]
    protected float TimeDuration = 8.0f;

    public override void ReInit(AIController thisCtl)
    {
        base.ReInit(thisCtl);
        // Set after base.ReInit, which clears it; in the other order the flag would end false.
        NeedTicked = true;
    }

    public override bool UseSkill(AIController thisCtl)
    {
        if (CanUse)
        {
            doInjects(thisCtl);
            // An absolute end time checked against Time.time in TickSpecial: with the 8 second
            // default, use at 20.0 ends at 28.0.
            timeElapsed = Time.time + TimeDuration;

            CanUse = false;
            return true;
        }
        return false;
    }

    public override bool TickSpecial(AIController thisCtl, float fDeltaTime)
    {
        if (!CanUse && Time.time >= timeElapsed)
        {
            doRestore(thisCtl);
            CanUse = true;
            return true;
        }
        return false;
    }

    public override void NotifyPawnDied(AIController thisCtl, AController dmgKiller)
    {
        // Gated on CanUse, which only doInjects clears, so each restore follows an inject.
        if (!CanUse) {
            doRestore(thisCtl);
            CanUse = true;
        }
    }

    protected void doInjects(AIController thisCtl)
    {
        thisCtl.MovementComponent.SpeedModifier += 0.5f;
        thisCtl.ControllPawn.DamageMultiply += 0.5f;
        thisCtl.ControllPawn.BeDamageMultiply -= 0.5f;
        trailSpeed.gameObject.SetActive(true);
    }

    protected void doRestore(AIController thisCtl)
    {
        thisCtl.MovementComponent.SpeedModifier -= 0.5f;
        thisCtl.ControllPawn.DamageMultiply -= 0.5f;
        thisCtl.ControllPawn.BeDamageMultiply += 0.5f;
        trailSpeed.gameObject.SetActive(false);
    }
}
