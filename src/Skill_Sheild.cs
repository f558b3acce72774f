/*
 * A timed shield that soaks damage: UseSkill fills CurrArmour to MaxArmour, sets NeedActualDamage
 * and shows the shield sprite; CalcActualDamage takes hits out of the armour, and doRestore drops
 * the shield when TimeDuration ends or the armour is used up.
 */
using UnityEngine;

public class Skill_Sheild : SkillComponent
{
    [SerializeField]
    protected SpriteRenderer plashmaShield;
    protected _2dxFX_PlasmaShield fxShield;

    protected float timeElapsed;

    protected int CurrArmour = 200;

    [SerializeField]
    protected int MaxArmour = 200;

    [SerializeField]
    protected float TimeDuration = 6.0f;

    public override void ReInit(AIController thisCtl)
    {
        base.ReInit(thisCtl);
        NeedTicked = true;

        // ReInit must run before UseSkill or TickSpecial, since both write to fxShield.
        fxShield = plashmaShield.GetComponent<_2dxFX_PlasmaShield>();

        doRestore(thisCtl);
    }

    public override bool UseSkill(AIController thisCtl)
    {
        if (CanUse)
        {
            doUsed(thisCtl);
            timeElapsed = Time.time + TimeDuration;

            CanUse = false;
            return true;
        }

        return false;
    }

    public override bool TickSpecial(AIController thisCtl, float fDeltaTime)
    {
        if (false == CanUse)
        {
            fxShield._Offset = Mathf.PingPong(Time.time, 4.0f);
            // The shield fades with remaining armour: 150 of 200 gives alpha 0.75.
            fxShield._Alpha = (float)CurrArmour / MaxArmour;

            if (Time.time >= timeElapsed)
            {
                doRestore(thisCtl);
                CanUse = true;
                return true;
            }
        }

        return false;
    }

    public override int CalcActualDamage(AIController thisCtl, int Amount)
    {
        // With 200 armour, a 50 hit leaves 150 and returns 0; a 250 hit drops the shield and
        // returns the 50 overflow; exactly 200 also drops it and returns 0.
        int leftArmour = CurrArmour - Amount;
        if (leftArmour > 0)
        {
            CurrArmour = leftArmour;
            return 0;
        }

        doRestore(thisCtl);
        CanUse = true;

        return -leftArmour;
    }

    protected void doUsed(AIController thisCtl)
    {
        NeedActualDamage = true;
        CurrArmour = MaxArmour;
        fxShield._Alpha = 1.0f;
        if (null != plashmaShield) {
            plashmaShield.gameObject.SetActive(true);
        }
    }

    protected void doRestore(AIController thisCtl)
    {
        NeedActualDamage = false;
        if (null != plashmaShield) {
            plashmaShield.gameObject.SetActive(false);
        }
    }
}
