/*
 * Base for skills run through an AIController: ReInit makes the skill usable, UseSkill fires it,
 * TickSpecial advances timed effects, and CalcActualDamage may change incoming damage, passing it
 * unchanged by default.
 */
using UnityEngine;

public abstract class SkillComponent : MonoEnhance
{
	public Sprite overSprite; // own

    public bool CanUse { get; protected set; }

    public bool NeedTicked;
    public bool NeedActualDamage;

    public virtual void ReInit(AIController thisCtl)
    {
        CanUse = true;
        NeedTicked = false;
    }

    public abstract bool UseSkill(AIController thisCtl);

    public abstract bool TickSpecial(AIController thisCtl, float fDeltaTime);

    public virtual void NotifyPawnDied(AIController thisCtl, AController dmgKiller)
    {

    }

    public virtual int CalcActualDamage(AIController thisCtl, int Amount)
    {
        return Amount;
    }
}
