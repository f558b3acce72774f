/*
 * Heals the pawn over TimeDuration seconds while showing an effect object: UseSkill starts the
 * timer and shows it, TickSpecial pays health in 0.1 second steps, and expiry or ReInit hides it.
 */
using UnityEngine;

public class Skill_LightOfMusic : SkillComponent
{
    protected float timeDelta;
    protected float timeElapsed;

    [SerializeField]
    protected GameObject PrefabLM;

    protected GameObject lmGO;

    [SerializeField]
    protected int PerSecRestoreHealth = 10;

    [SerializeField]
    protected float TimeDuration = 6.0f;

    public override void ReInit(AIController thisCtl)
    {
        base.ReInit(thisCtl);
        NeedTicked = true;
        if (null != lmGO) {
            lmGO.SetActive(false);
        }
    }

    public override bool UseSkill(AIController thisCtl)
    {
        if (CanUse)
        {
            timeElapsed = Time.time + TimeDuration;
            timeDelta = 0.0f;

            CanUse = false;

            if (null == lmGO) {
                // Created on first use and parented to the controller so it follows it; later uses
                // reactivate the same object.
                lmGO = Instantiate(PrefabLM, thisCtl.Location, Quaternion.identity);
                lmGO.transform.SetParent(thisCtl.transform);
            }

            lmGO.SetActive(true);
            return true;
        }

        return false;
    }

    public override bool TickSpecial(AIController thisCtl, float fDeltaTime)
    { 
        if (false == CanUse) {
            timeDelta += fDeltaTime;
            // Unspent time carries over: a 0.25 second frame pays two ticks and keeps 0.05. Each
            // tick heals PerSecRestoreHealth tenths truncated, so 10 gives 1 and 25 gives 2.
            while (timeDelta >= 0.1f) {
                thisCtl.ControllPawn.ChangeHealth((int)(PerSecRestoreHealth * 0.1f));
                timeDelta -= 0.1f;
            }

            if (Time.time >= timeElapsed)
            {
                lmGO.SetActive(false);
                CanUse = true;
                return true;
            }
        }

        return false;
    }
}
