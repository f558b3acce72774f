/*
 * Ammunition pickup that shows an icon for one ammo class and gives ammo of that class. The class
 * is set by the dropper or rolled at random on each respawn.
 */
using System;
using UnityEngine;

public class DroppedPickup_Ammo : DroppedPickup
{
    [SerializeField]
    private SpriteRenderer BodyBG = null;
    [SerializeField]
    private SpriteRenderer BodyAmmo = null;
    [SerializeField]
    private Sprite[] AllAmmoIcon;
    [SerializeField]
    private string[] AllAmmoClass;
    private int currAmmoID;
    private string currAmmoClass;

    public override void Awake()
    {
        // Set before base.Awake so the base class keeps the ammo icon renderer as BodySpr instead
        // of searching the children.
        BodySpr = BodyAmmo;
        base.Awake();
    }

    public override void SetPickupHidden(bool isHide)
    {
        base.SetPickupHidden(isHide);
        if (null != BodyBG)
        {
            BodyBG.enabled = !isHide;
        }
    }

    public bool IsAmmoClass(string ammoClass)
    {
        return 0 == string.Compare(currAmmoClass, ammoClass, true);
    }

    /// <summary>
    /// Matches case-insensitively and uses the same index into AllAmmoIcon, so both arrays must
    /// line up; an unknown class leaves the current class and icon unchanged.
    /// </summary>
    public void SetPickupClass(string ammoClass)
    {
        for (int i = 0, iLen = AllAmmoClass.Length; i < iLen; ++i)
        {
            if (0 == string.Compare(ammoClass, AllAmmoClass[i], true))
            {
                currAmmoID = i;
                currAmmoClass = ammoClass;
                SetPickupSpr(AllAmmoIcon[currAmmoID]);
                break;
            }
        }
    }
    protected override void doWaitRespawn()
    {
        base.doWaitRespawn();
        var id = UnityEngine.Random.Range(0, AllAmmoClass.Length);
        SetPickupClass(AllAmmoClass[id]);
    }
    protected override bool doGiveTo(ACharacter thisPawn, int Value)
    {
        if(DPType == DroppedPickup.EDP_TYPE.AMMUNITION)
        {
            thisPawn.AddAmmoFromAmmoClass(currAmmoClass, Value);
            return true;
        }
        return base.doGiveTo(thisPawn, Value);
    }
}
