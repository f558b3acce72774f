/*
 * Keeps the weapon HUD in step with a player's pawn: icons, ammo text and up to two markers for
 * extra weapons. BindPlayer subscribes to the pawn's add and change weapon events and binds the
 * current weapon. bindWeapon swaps the icons, subscribes to that weapon's ammo updates and draws
 * the state at once. unbindWeapon drops that subscription before each rebind, and the switch
 * button forwards to the game manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDWeaponRegion : MonoBehaviour
{
	public ETCButton WeaponFire;
	public ETCButton WeaponSwitch;
	public Text      WeaponAmmo;
	public Image     WeaponAmmoIcon;
	public Image     WeaponIcon;
	public Image     WeaponNextIcon;
	
	public Image     WeaponMore_00;
	public Image     WeaponMore_01;
	
	
	protected AIController currPlayer;
	protected Weapon currWeapon;
	
	void Awake()
	{
		// Releasing the switch button changes to the next weapon.
		WeaponSwitch.onUp.AddListener(
			delegate
			{
				MonoSingleton<GameManager>.Instance.ToggleWeaponSwitch();
			});

		WeaponMore_00.gameObject.SetActive(false);
		WeaponMore_01.gameObject.SetActive(false);
	}

	#region ======== Weapon ========
	protected void unbindWeapon()
	{
		if (null != currWeapon)
		{
			currWeapon.OnNotify_AmmoUpdated -= updateWeaponAmmo;
			currWeapon = null;
		}
	}
	
	/// <summary>
	/// This method reads currPlayer.ControllPawn, so currPlayer must be set before it runs, as
	/// BindPlayer does. A null weapon leaves the icons and text unchanged.
	/// </summary>
	protected void bindWeapon(Weapon thisWeapon)
	{
		if (null != thisWeapon)
		{
			WeaponIcon.overrideSprite = thisWeapon.WeaponIcon;
			WeaponAmmoIcon.overrideSprite = thisWeapon.WeaponAmmoIcon;
			
			thisWeapon.OnNotify_AmmoUpdated += updateWeaponAmmo;
			currWeapon = thisWeapon;
			updateWeaponState(currPlayer.ControllPawn, currWeapon);
			updateWeaponAmmo(thisWeapon.AmmunitionComponent, 0.0f);
		}
	}
	
	public void UnbindPlayer()
	{
		if (null != currPlayer) 
		{
			unbindWeapon();
			currPlayer.ControllPawn.OnNotify_AddWeapon -= onNotifyAddWeapon;
			currPlayer.ControllPawn.OnNotify_ChangedWeapon -= onNotifyChangedWeapon;
			currPlayer = null;
		}
	}
	
	public void BindPlayer(AIPlayer newPlayer)
	{
		UnbindPlayer();
		currPlayer = newPlayer;
		
		newPlayer.ControllPawn.OnNotify_AddWeapon += onNotifyAddWeapon;
		newPlayer.ControllPawn.OnNotify_ChangedWeapon += onNotifyChangedWeapon;
		
		unbindWeapon();
		bindWeapon(newPlayer.ControllPawn.CurrWeapon);
	}

	protected void onNotifyAddWeapon(ACharacter thisPawn, Weapon thisWeapon)
	{
		updateWeaponState(thisPawn, thisWeapon);
	}

	protected void onNotifyChangedWeapon(ACharacter thisPawn, Weapon oldWeapon, Weapon newWeapon)
	{
		unbindWeapon();
		bindWeapon(newWeapon);
	}
	
	protected void updateWeaponState(ACharacter thisPawn, Weapon thisWeapon)
	{
		// There is one marker per extra weapon: with 3 weapons both show, and with 2 only the
		// first does.
		WeaponMore_00.gameObject.SetActive(thisPawn.WeaponNums > 1);
		WeaponMore_01.gameObject.SetActive(thisPawn.WeaponNums > 2);
	}
	
	/// <summary>
	/// amount is not read. The text is rebuilt from the component as "mag/total", or set to the
	/// unlimited constant when spare ammo is infinite.
	/// </summary>
	protected void updateWeaponAmmo(WeaponAmmunitionComponent thisAmmo, float amount)
	{
		if (thisAmmo.HasInfiniteSpareAmmo)
		{
			WeaponAmmo.text = GlobalConst.AMMO_UNLIMIT;
		}
		else
		{
			WeaponAmmo.text = string.Empty + thisAmmo.TotalMagRemainingAmmoForHUD + "/" + thisAmmo.TotalRemainingAmmoForHUD;
		}
	}
	#endregion
}
