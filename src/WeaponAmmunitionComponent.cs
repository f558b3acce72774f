/*
 * Keeps a weapon's ammunition as two counters: rounds used from the magazine and spare rounds, so
 * the magazine holds MaxMagSize minus AmmoUsedCount. Weapon reaches these counters through its
 * ammo wrappers and its reload coroutine. Every change is reported through the owner weapon's
 * notify delegates, so AttachTo must have run before InitializeComponent, which already adds ammo.
 * WeaponAmmo_PistolClips adds nothing to the base class.
 */
using UnityEngine;

//
// ammunition components;
//

//pistol, default
public class WeaponAmmo_PistolClips : WeaponAmmunitionComponent
{

}

public class WeaponAmmunitionComponent : WeaponComponent
{
    //
    // model component's configuration / properties
    //
    public bool HasInfiniteSpareAmmo;   //only has mag capacity

    public int InitialMagazines = 1;
    public int MaxMagSize = 9;
    public int MaxSpareAmmo = 18;
    public int NeedCriticalAmmoCount;
    public int NeedReloadNotifyThreshold;
    public float ReloadTime = 1.0f;


    //
    // ammunition data
    //
    public int AmmoUsedCount { get; protected set; }
	public int AmmoSpareCount { get; protected set; }

    //
    // ammo hud
    //
    public int TotalAmmoForHUD
    {
        get { return MaxMagSize + MaxSpareAmmo; }
    }
    public int TotalRemainingAmmoForHUD
    {
        get
        {
            return (MaxMagSize - AmmoUsedCount) + AmmoSpareCount;
        }
    }
    public int TotalMagRemainingAmmoForHUD
    {
        get
        {
            return MaxMagSize - AmmoUsedCount;
        }
    }

    /// <summary>
    /// Clamps the critical count to at least 1 and at most MaxSpareAmmo minus MaxMagSize, so with
    /// the defaults a setting of 20 becomes 9 and a setting of 0 becomes 1. The threshold is
    /// clamped to between 0 and MaxMagSize. The initial magazines then go into spare ammo while the
    /// magazine starts full, so the defaults give 9 in the magazine and 9 spare.
    /// </summary>
    public override void InitializeComponent()
    {
        NeedCriticalAmmoCount = Mathf.Min(NeedCriticalAmmoCount, (MaxSpareAmmo - MaxMagSize) );
        NeedCriticalAmmoCount = Mathf.Max(NeedCriticalAmmoCount, 1);
       
        NeedReloadNotifyThreshold = Mathf.Min(NeedReloadNotifyThreshold, MaxMagSize);
        NeedReloadNotifyThreshold = Mathf.Max(NeedReloadNotifyThreshold, 0);
        AddAmmo(MaxMagSize * InitialMagazines);
    }
    public override void ResetComponent()
    {
        // Empties the spare count and marks the magazine full; the initial ammo is not added
        // again.
        AmmoUsedCount = 0;
        AmmoSpareCount = 0;     
    }
    public override void NotifyActivate()
    {
    }
    public override void NotifyPutdown()
    {
    }

    /// <summary>
    /// Amounts below 1 count as 1. With MaxMagSize 9 and 8 rounds used, one more round fits; with 9
    /// used it does not. A MaxMagSize of 0 never has enough.
    /// </summary>
    public bool HasEnoughAmmo(int Amount = 0)
    {
        Amount = Mathf.Max(Amount, 1);
        return (0 < MaxMagSize && MaxMagSize >= AmmoUsedCount + Amount);
    }
    public bool HasSpareAmmo(int Amount = 0)
    {
         Amount = Mathf.Max( Amount, 1);
        return (HasInfiniteSpareAmmo || AmmoSpareCount >= Amount);
	}

    public void ConsumeAmmo(int Amount)
    {
		// Only a weapon with a magazine counts used rounds, but both notifications below are
		// checked either way.
		if (0 < MaxMagSize)
		{
			AmmoUsedCount += Amount;
            doAmmoUpdated(-Amount);
		}
    
        //
        // notify statics
        //
        int currMagRemaining = (MaxMagSize - AmmoUsedCount);
        if (NeedReloadNotifyThreshold >= currMagRemaining
            && false == HasInfiniteSpareAmmo)
        {
            doAmmoThreshold(currMagRemaining);
        }
        int currRemaining = AmmoSpareCount + (MaxMagSize - AmmoUsedCount);
        if (NeedCriticalAmmoCount >= currRemaining)
        {
            doAmmoCritical(currRemaining);
        }
    }

    /// <summary>
    /// Returns 0 for a non-positive amount or no spare capacity. Spare may reach MaxSpareAmmo plus
    /// the rounds already used, so after the next reload it stays within MaxSpareAmmo. Example:
    /// with 4 used and 16 spare, adding 10 caps spare at 22 and returns 6.
    /// </summary>
    public int AddAmmo(int Amount)
    {
        if (MaxSpareAmmo <= 0 || Amount <= 0)
        {
            return 0;
        }
        int MagAdd = MaxMagSize - AmmoUsedCount;
        int BeforeUsedAmmo = AmmoUsedCount;
        int BeforeAmount = MagAdd + AmmoSpareCount;
        AmmoSpareCount = AmmoSpareCount + Amount;
        //Make sure they don't exceed MaxSpareAmmo
        AmmoSpareCount = Mathf.Min(AmmoSpareCount, MaxSpareAmmo + BeforeUsedAmmo);

        int AmountAdded = AmmoSpareCount + MagAdd - BeforeAmount;
        doAmmoUpdated(AmountAdded);

        return (AmountAdded);
    }

    /// <summary>
    /// Takes from spare first, then from the magazine, and returns what was actually removed: with
    /// 3 spare and 5 in the magazine, removing 6 takes 3 from each.
    /// </summary>
    public int RemoveAmmo(int Amount)
    {
        int MagAdd = MaxMagSize - AmmoUsedCount;
        //Add from SpareAmmo
        int SpareTaken = Mathf.Min(AmmoSpareCount, Amount);
        //Add from Magazine
        int MagTaken = Mathf.Min(MagAdd, Amount - SpareTaken);
        //Adjust Magazine and SpareAmmo
        AmmoUsedCount += MagTaken;
        AmmoSpareCount -= SpareTaken;

        int AmountRemoved = SpareTaken + MagTaken;
        doAmmoUpdated(-AmountRemoved);

        return (AmountRemoved);
    }

    public bool CanReload()
    {
        return (0 < AmmoUsedCount && HasSpareAmmo(0));
    }

    /// <summary>
    /// Moves min(spare, used) rounds from spare into the magazine: 7 used and 4 spare become 3 used
    /// and 0 spare, and 2 used and 10 spare become 0 and 8. Infinite spare simply refills the
    /// magazine.
    /// </summary>
    public void ForceReloadAmmo()
    {
        if (HasInfiniteSpareAmmo) //No limit for spare ammo
        {
            AmmoUsedCount = 0;
        }
        else if (0 < MaxSpareAmmo && 0 < AmmoSpareCount) //Ammo limit
        {
			int UsedSpareAmmo = AmmoSpareCount - Mathf.Max(AmmoSpareCount - AmmoUsedCount,0);
            AmmoUsedCount -= UsedSpareAmmo;
            AmmoSpareCount -= UsedSpareAmmo;
        }
		else if (MaxSpareAmmo == 0)
		{
			int UsedSpareAmmo = AmmoSpareCount - Mathf.Max(AmmoSpareCount - AmmoUsedCount, 0);
			AmmoUsedCount -= UsedSpareAmmo;
			AmmoSpareCount -= UsedSpareAmmo;
		}

        //callback
        doAmmoUpdated(0);
    }

    /// <summary>
    /// Sets both counters directly; the reported change covers only the spare difference.
    /// </summary>
    public void RestoreAmmo(int AmmoUsed, int AmmoSpare)
    {
        int amountAdd = AmmoSpare - AmmoSpareCount;
        AmmoUsedCount = AmmoUsed;
        AmmoSpareCount = AmmoSpare;
        doAmmoUpdated(amountAdd);
    }

    /// <summary>
    /// Each of these helpers dereferences OwnerWeapon, so the component must be attached first.
    /// </summary>
    protected void doAmmoUpdated(int amountAdded)
    {
        if (null != OwnerWeapon.OnNotify_AmmoUpdated)
        {
            OwnerWeapon.OnNotify_AmmoUpdated(this, amountAdded);
        }
    }
    protected void doAmmoCritical(int amountLeft)
    {
        if (null != OwnerWeapon.OnNotify_AmmoCritical)
        {
            OwnerWeapon.OnNotify_AmmoCritical(this, amountLeft);
        }
    }
    protected void doAmmoThreshold(int amountLeft)
    {
        if (null != OwnerWeapon.OnNotify_AmmoThreshold)
        {
            OwnerWeapon.OnNotify_AmmoThreshold(this, amountLeft);
        }
    }


}
