/*
 * Spawns prefabDog at the caster through the FactoryPawns singleton, has its AIMonster_Dog
 * controller possess the spawned body, then gives it the caster's team and owner, adds it to the
 * game mode's controller list and resets its thinker.
 */
using UnityEngine;

public class Skill_SummonDog : SkillComponent
{
    public GameObject prefabDog;

    public override bool UseSkill(AIController thisCtl)
    {
        GameObject monsterDog = MonoSingleton<FactoryPawns>.Instance.CreateByPrefab(
            prefabDog,
            thisCtl.Location,
            Quaternion.identity);
        AIMonster_Dog aDog = monsterDog.GetComponent<AIMonster_Dog>();
        // Without an AIMonster_Dog on the prefab, the created object is left as is and false is
        // returned.
        if (null != aDog) {
            ACharacter newBody = monsterDog.GetComponent<ACharacter>();
            aDog.Possess(newBody);
            aDog.Respawn();
            aDog.AiTeam = thisCtl.AiTeam;
            aDog.OwnerInstigator = thisCtl;
			MonoSingleton<GameManager>.Instance.thisGMode.AllControllers.Add(aDog);
			AIThinkHelper.Resetup_MonsterDog(aDog.ThinkerPtr);
            return true;
        }
        return false;
    }

    public override bool TickSpecial(AIController thisCtl, float fDeltaTime)
    {
        return true;
    }
}
