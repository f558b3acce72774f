/*
 * Weapon pickup whose weapon ID is either rolled from a weighted table on each activation or fixed
 * by SetPickupValue for a dropped weapon; a MeshRenderer child is shown and hidden with the rest.
 */
using System;
using UnityEngine;

public class DroppedPickup_Weapon : DroppedPickup
{
    [System.Serializable]
    public class TRandomElems
    {
        public int WeaponID = 0;
        public int Rate = 0;
    }
    protected int[] AllRandID;
    public TRandomElems[] AllRandList;
    protected MeshRenderer BodyMesh = null;
    protected bool bShouldRand = true;
    public override void Awake()
    {
        base.Awake();
        BodyMesh = GetComponentInChildren<MeshRenderer>();
        genAllRandID();
    }

    public override void Start()
    {
        base.Start();
        // Called once more after base.Start for a map pickup, so it shows at start and a new
        // weapon value is rolled; a dropped one was already shown and listed by base.Start.
        if (!IsDropped) this.doWaitActive();
    }

    public override void SetPickupHidden(bool isHide)
    {
        base.SetPickupHidden(isHide);
        if (null != BodyMesh)
        {
            BodyMesh.enabled = !isHide;
        }
    }

    public void SetPickupValue(int weaponID)
    {
        // Turns off rolling for good on this instance, so getValue returns this ID from then on.
        bShouldRand = false;
        this.Value = weaponID;
    }

    protected int getAllRate()
    {
        int allRate = 0;
        foreach (var elem in AllRandList)
            allRate += elem.Rate;
        return Mathf.CeilToInt(allRate);
    }

    /// <summary>
    /// Fills the table with each WeaponID repeated Rate times, so {A rate 2, B rate 1} gives [A, A,
    /// B]. The loop then swaps mirrored pairs in the first half, here index 0 with 2, giving [B, A,
    /// A]. getValue picks a uniform index, so a weapon's chance is its Rate over the total, 2 in 3
    /// for A.
    /// </summary>
    protected void genAllRandID()
    {
        var allRate = getAllRate();
        int k = 0;
        AllRandID = new int[allRate];
        foreach (var elem in AllRandList)
        {
            for(int i=0; i < elem.Rate; ++i)
            {
                AllRandID[k++] = elem.WeaponID;
            }
        }
        for(int i=0, len=allRate/2; i < len; ++i)
        {
            var j = UnityEngine.Random.Range(i, len);
            int temp = AllRandID[j];
            AllRandID[j] = AllRandID[allRate - 1 - j];
            AllRandID[allRate - 1 - j] = temp;
        }
    }
    protected override int getValue()
    {
        if(bShouldRand && 0 < AllRandID.Length)
        {
            var id = UnityEngine.Random.Range(0, AllRandID.Length);
            return AllRandID[id];
        }
        return base.getValue();
    }
}
