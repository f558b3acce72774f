/*
 * Per-object AI settings set in the inspector; AController passes DropMoney_Min and DropMoney_Max
 * to Random.Range, whose upper bound is excluded.
 */
using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////////////////////////////////
public class AIGoalParameter : MonoBehaviour
{
    public GameObject   WeaponDefault;
    public string       WeaponLike = string.Empty;
    public float        LOSRadius = 5.0f;

    public int          DropMoney_Min = 1;
    public int          DropMoney_Max = 10;

    public float        SkillPoint_HitFactor = 1.0f;
    public float        SkillPoint_KillFactor = 1.0f;
    public float        SkillPoint_DamageFactor = 1.0f;
}
