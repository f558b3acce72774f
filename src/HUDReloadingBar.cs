/*
 * Shows a slider counting down a weapon reload, placed in screen space over a socket on the bound
 * character. BindPlayer ties the bar to a character and that character's current weapon. The
 * weapon's reload notification sets the slider maximum and starts the countdown. FixedUpdate then
 * follows the socket and hides the bar once the deadline passes, and a weapon change moves the
 * reload handler to the new weapon.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDReloadingBar : MonoBehaviour
{
	// Control
	protected Slider reloadSider;
	
	// Binding
	protected Transform bindTrans;
	protected ACharacter bindTarget;
	protected Weapon currWeapon;
	
	private bool isReloadShow;
	private float showElapsedTime;
	
	
	void Awake()
	{
		reloadSider = GetComponentInChildren<Slider>();
	}
	
	public void FixedUpdate()
	{
		if (isReloadShow)
		{
			if (null != bindTarget)
			{
				transform.position = Camera.main.WorldToScreenPoint(bindTrans.position);
			}

			// The slider shows the time left. A 2 s reload starting at Time.time 10 gives a
			// deadline of 12.1, so at Time.time 11 the value is 1.1 of a maximum of 2.
			reloadSider.value = showElapsedTime - Time.time;
			if (Time.time >= showElapsedTime)
			{
				doShowReloadBar(false, 0.0f);
			}
		}
	}
	
	#region ======== Weapon ========
	protected void unbindWeapon()
	{
		if (null != currWeapon) 
		{
			currWeapon.OnNotify_AmmoReload -= onReloadingAmmo;
			currWeapon = null;
		}
	}
	
	protected void bindWeapon(Weapon thisWeapon)
	{
		if (null != thisWeapon)
		{
			thisWeapon.OnNotify_AmmoReload += onReloadingAmmo;
			currWeapon = thisWeapon;
		}
	}
	
	public void BindPlayer(ACharacter newPlayer)
	{
		bindTarget = newPlayer;
		bindTrans = bindTarget.GetSocket_ReloadingBar();
		
		// Weapon changes are handled only while the character is alive, and any bar on screen is
		// hidden before the handler moves to the new weapon.
		bindTarget.OnNotify_ChangedWeapon += delegate(ACharacter thisPawn, Weapon oldWeapon, Weapon newWeapon) 
		{
			if (thisPawn.IsAlive)
			{
				doShowReloadBar(false, 0.0f);
				unbindWeapon();
				bindWeapon(newWeapon);
			}
		};
		
		bindWeapon(bindTarget.CurrWeapon);
		doShowReloadBar(false, 0.0f);
	}
	
	protected void onReloadingAmmo(WeaponAmmunitionComponent thisAmmo, float fReloadTime)
	{
		reloadSider.value = 0.0f;
		reloadSider.maxValue = fReloadTime;
		doShowReloadBar(true, fReloadTime);
	}
	#endregion
	
	public void doShowReloadBar(bool isShow, float fTime = 0.0f)
	{
		isReloadShow = isShow;
		gameObject.SetActive(isShow);
		// Hiding deactivates the object, so FixedUpdate stops until the next reload notification
		// turns it back on. The extra 0.1 s keeps the bar up briefly past the reload time.
		showElapsedTime = isShow ? (Time.time + fTime + 0.1f) : 0.0f;
	}
}
