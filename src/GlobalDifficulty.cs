/*
 * Holds the AI tuning values that game modes and bots read, and switches them between six preset
 * levels from 0 to 5. AdjustBaseDifficulty sets BaseDiff from lifetime kills and plays when a game
 * starts or restarts. AdjustDifficulty then raises the level during a session from BaseDiff and
 * the kills made in it. Both apply a level by copying one preset's values into the properties, so
 * the last call decides every value.
 */
using UnityEngine;

public class GlobalDifficulty : Singleton<GlobalDifficulty>
{
    #region Fields

    protected int   currDiff;

    #endregion

    #region Properties

    public float Ratio_PickupWeapon     { get; set; }
    public float Ratio_PickupHealth     { get; set; }
    public float Ratio_ModifierWeapon   { get; set; }
    public float Ratio_Aggressive       { get; set; }
    public float Ratio_FieldOfView      { get; set; }
    public float Ratio_ReactionTime     { get; set; }
    public float Ratio_AimPersistance   { get; set; }
    /// <summary>
    /// This is an int because game modes multiply CurrentMoneys by it.
    /// </summary>
    public int Ratio_MoneyFactor        { get; set; }
    public float Ratio_UpdateVision     { get; set; }
    public float Ratio_UseSkill         { get; set; }
    public bool Enable_AIExplore        { get; set; }
    public bool Enable_SwitchWeapon     { get; set; }
    public bool Enable_SwitchFirstWeapon{ get; set; }
    public float Ratio_AIStrafe         { get; set; }
    /// <summary>
    /// Level chosen by AdjustBaseDifficulty. It is the starting point for AdjustDifficulty, and it
    /// stays 0 until AdjustBaseDifficulty has run.
    /// </summary>
    public int BaseDiff                 { get; protected set; }
    #endregion

    #region Processors

    /// <summary>
    /// Example with TotalPlay 3: add is 10 and sub is 4. Twenty-five kills give 3 + 25/10, which is
    /// 5. One kill gives 3 - 4/max(2,1), which is 1. Six kills fall in neither branch and stay at
    /// 3.
    /// </summary>
    public void AdjustBaseDifficulty(int TotalKilled, int TotalPlay)
    {
        int factor_diff_add = (TotalPlay - 1) * 5;
        int factor_diff_sub = (TotalPlay - 1) * 2;
        BaseDiff = 3;
        // On the first play (TotalPlay 1) or below, the factors are 0 or negative, so BaseDiff
        // stays 3 and is not clamped.
        if (0 < factor_diff_add)
        {
            if (factor_diff_add <= TotalKilled)
            {
                BaseDiff += TotalKilled / factor_diff_add;
            }
            else if (factor_diff_sub > TotalKilled)
            {
                // Mathf.Max(2, ...) keeps the divisor at least 2, so zero kills never divides by
                // zero.
                BaseDiff -= factor_diff_sub/Mathf.Max(2, TotalKilled);
            }
            BaseDiff = constraintDifficulty(BaseDiff);
        }
        setDifficulty(BaseDiff);
        Debug.Log(string.Format("BaseDiff = " + BaseDiff));
    }

    public void AdjustDifficulty(int CurrKilled)
    {
        // Every 3 kills in the session add one level. Seven kills on BaseDiff 3 give 3 + 2, which
        // is 5; the clamp keeps the result at 5 or below.
        int factor_diff_add = ((CurrKilled) / 3);
        int session_diff = constraintDifficulty(BaseDiff + factor_diff_add);
        setDifficulty(session_diff);
        Debug.Log(string.Format("AdjustDiff = " + session_diff));
    }

    /// <summary>
    /// Clamps a level to the range 0 to 5, matching the presets in setDifficulty.
    /// </summary>
    protected int constraintDifficulty(int diff)
    {
        diff = Mathf.Max(0, diff);
        diff = Mathf.Min(5, diff);
        return diff;
    }

    protected void setDifficulty(int diff)
    {
        // Any value outside 0 to 5 falls back to level 3.
        switch(diff)
        {
            case 0:
                DoDifficulty_00 ();
                break;
            case 1:
                DoDifficulty_01 ();
                break;
            case 2:
                DoDifficulty_02 ();
                break;
            case 3:
                DoDifficulty_03 ();
                break;
            case 4:
                DoDifficulty_04 ();
                break;
            case 5:
                DoDifficulty_05 ();
                break;
            default:
                DoDifficulty_03 ();
                break;

        }
    }

    protected void DoDifficulty_00() // Training
    {
        Ratio_PickupWeapon = 0f;
        Ratio_PickupHealth = 0f;
        Ratio_ModifierWeapon = 0f;
        Ratio_Aggressive = 0.3f;
        Ratio_FieldOfView = 0.5f;
        // ReactionTime and AimPersistance fall from 3.0 here to 0 at level 5, while most other
        // ratios rise from level to level.
        Ratio_ReactionTime = 3.0f;
        Ratio_AimPersistance = 3.0f;
        Ratio_MoneyFactor = 1;
        Ratio_UpdateVision = 30;
        Ratio_UseSkill = 0;
        Ratio_AIStrafe = 00f;
        Enable_AIExplore = true;
        Enable_SwitchWeapon = false;        
        Enable_SwitchFirstWeapon = false;
    }

    protected void DoDifficulty_01() // Novice
    {
        Ratio_PickupWeapon = 0f;
        Ratio_PickupHealth = 0f;
        Ratio_ModifierWeapon = 20f;
        Ratio_Aggressive = 0.4f;
        Ratio_FieldOfView = 0.5f;
        Ratio_ReactionTime = 2.5f;
        Ratio_AimPersistance = 2.5f;
        Ratio_MoneyFactor = 1;
        Ratio_UpdateVision = 30;
        Ratio_UseSkill = 30;
        Ratio_AIStrafe = 00f;
        Enable_AIExplore = true;
        Enable_SwitchWeapon = false;  
        Enable_SwitchFirstWeapon = false;
    }

    protected void DoDifficulty_02() // Medium
    {
        Ratio_PickupWeapon = 0.33f;
        Ratio_PickupHealth = 0.33f;
        Ratio_ModifierWeapon = 40f;
        Ratio_Aggressive = 0.5f;
        Ratio_FieldOfView = 0.6f;
        Ratio_ReactionTime = 2.0f;
        Ratio_AimPersistance = 2.0f;
        Ratio_MoneyFactor = 2;
        Ratio_UpdateVision = 40f;
        Ratio_UseSkill = 60f;
        Ratio_AIStrafe = 30f;
        Enable_AIExplore = true;
        Enable_SwitchWeapon = true;    
        Enable_SwitchFirstWeapon = false;
    }

    protected void DoDifficulty_03() // Hard
    {
        Ratio_PickupWeapon = 0.66f;
        Ratio_PickupHealth = 0.66f;
        Ratio_ModifierWeapon = 60f;
        Ratio_Aggressive = 0.6f;
        Ratio_FieldOfView = 0.6f;
        Ratio_ReactionTime = 1.5f;
        Ratio_AimPersistance = 1.5f;
        Ratio_MoneyFactor = 2;
        Ratio_UpdateVision = 50f;
        Ratio_UseSkill = 100;
        Ratio_AIStrafe = 60f;
        Enable_AIExplore = true;
        Enable_SwitchWeapon = true;    
        Enable_SwitchFirstWeapon = true;
    }

    protected void DoDifficulty_04() // Insane
    {
        Ratio_PickupWeapon = 1.0f;
        Ratio_PickupHealth = 1.0f;
        Ratio_ModifierWeapon = 80f;
        Ratio_Aggressive = 1f;
        Ratio_FieldOfView = 1f;
        Ratio_ReactionTime = 1f;
        Ratio_AimPersistance = 1f;
        Ratio_MoneyFactor = 3;
        Ratio_UpdateVision = 100f;
        Ratio_UseSkill = 100;
        Ratio_AIStrafe = 80f;
        Enable_AIExplore = true;
        Enable_SwitchWeapon = true;    
        Enable_SwitchFirstWeapon = true;
    }

    protected void DoDifficulty_05() // God Mode...
    {
        Ratio_PickupWeapon = 1.5f;
        Ratio_PickupHealth = 1.5f;
        Ratio_ModifierWeapon = 100f;
        Ratio_Aggressive = 2f;
        Ratio_FieldOfView = 2f;
        Ratio_ReactionTime = 0f;
        Ratio_AimPersistance = 0f;
        Ratio_MoneyFactor = 5;
        Ratio_UpdateVision = 100f;
        Ratio_UseSkill = 100;
        Ratio_AIStrafe = 100f;
        Enable_AIExplore = true;
        Enable_SwitchWeapon = true;    
        Enable_SwitchFirstWeapon = true;
    }
    #endregion
}
