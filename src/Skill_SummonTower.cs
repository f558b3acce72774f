/*
 * Places a tower prefab beside the caster: TestPlacePos tries a 0.5 step toward the way the pawn
 * faces, then the tower gets the caster's team and owner and joins the game mode's controller
 * list.
 */
using UnityEngine;

public class Skill_SummonTower : SkillComponent
{
    public GameObject SkillTower;

    /// <summary>
    /// CanStepRight and CanStepLeft take tryPos by ref, and it is used only when they return true;
    /// otherwise the tower goes at the caster with identity rotation.
    /// </summary>
    protected void TestPlacePos(AIController thisCtl, ref Vector3 inPos, ref Quaternion inQuat)
    {
        ACharacter thisPawn = thisCtl.ControllPawn;
        Vector3 tryPos = inPos;
        // 测试位置和角度
        if (thisPawn.HasFaceRight && thisCtl.CanStepRight(ref tryPos, 0.5f))
        {
            inPos = tryPos;
            inQuat = thisCtl.Rotation;
        }
        else if (false == thisPawn.HasFaceRight && thisCtl.CanStepLeft(ref tryPos, 0.5f))
        {
            inPos = tryPos;
            // Facing left mirrors by negating all Euler angles: (0, 30, 0) becomes (0, -30, 0).
            inQuat = Quaternion.Euler(thisCtl.Rotation.eulerAngles * -1.0f);
        }

    }

    public override bool UseSkill(AIController thisCtl)
    {
        Vector3 putPos = thisCtl.Location;
        Quaternion putRot = Quaternion.identity;
        TestPlacePos(thisCtl, ref putPos, ref putRot);

        GameObject monsterTower = MonoSingleton<FactoryPawns>.Instance.CreateByPrefab(
           SkillTower,
           putPos,
           putRot);

        AITower aTower = monsterTower.GetComponent<AITower>();
        if (null != aTower) {
            aTower.TeamIndex = thisCtl.AiTeam;
            aTower.Respawn();
            aTower.OwnerInstigator = thisCtl;
			MonoSingleton<GameManager>.Instance.thisGMode.AllControllers.Add(aTower);
            return true;
        }
        return false;
    }

    public override bool TickSpecial(AIController thisCtl, float fDeltaTime)
    {
        return true;
    }
}
