/*
 * Keeps one TManufacturer_WeaponModifier per weapon ID: BindWeapon builds it from the weapon's
 * ammo class on first sight, GetWeaponModifier binds on demand, and entries last until unbound or
 * cleared.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * 这个是管理每个枪械弹药属性修改的管理器
 * 负责创建所有弹药的属性组合，
 * 在准备开始界面调制属性
 * 通过武器id绑定弹药属性组合
 * 
 */
// 这个也是保留不会释放，也是武器生产商！！！
public class TManufacturerManager
{
	// 这个保存所有的标记实例的状态
	protected Dictionary<int, TManufacturer_WeaponModifier> AllModifiers = new Dictionary<int, TManufacturer_WeaponModifier>();

    public void BindWeapon(Weapon currWeapon)
    {
        // Keyed by WeaponID, so weapons with the same ID share one modifier, and rebinding keeps
        // the existing one with its state.
        if (false == AllModifiers.ContainsKey(currWeapon.WeaponID))
        {
            TManufacturer_WeaponModifier modifier = new TManufacturer_WeaponModifier();
            // Throws if ElemsMap has no entry for WeaponAmmoClass, so LoadAllTable must run first.
            modifier.BuildAllProperties(currWeapon.WeaponAmmoClass, currWeapon.HasInfiniteSpareAmmo());
            AllModifiers.Add(currWeapon.WeaponID, modifier);
        }
    }

    public void UnbindWeapon(Weapon currWeapon)
    {
        if (AllModifiers.ContainsKey(currWeapon.WeaponID))
        {
            AllModifiers.Remove(currWeapon.WeaponID);
        }
    }
    
	public void RemoveAllBind()
	{
		AllModifiers = new Dictionary<int, TManufacturer_WeaponModifier>();
	}

	// 这个主要返回 武器绑定修改器
	public TManufacturer_WeaponModifier GetWeaponModifier(Weapon currWeapon)
	{
		if(false == AllModifiers.ContainsKey(currWeapon.WeaponID))
        {
            BindWeapon(currWeapon);
		}
		return AllModifiers [currWeapon.WeaponID];
	}
}
