/*
 * Debug keys for the local player: 1 to 8 give or spawn weapons 15 to 22, 9 adds 1000 money, 0
 * toggles invincibility and F2 adds 100 skill points.
 */
using UnityEngine;

public class CheatManager : MonoSingleton<CheatManager> {
	public void Update() {
		// Nothing happens until GameManager has a player.
		if( null == MonoSingleton<GameManager>.Instance.thisPlayer ) {
			return;
		}
		int WeaponID = -1;
		// The else-if chain handles one key per frame, checked in this order.
		if( Input.GetKeyDown( KeyCode.Alpha1 ) ) {
			WeaponID = 15;
		} else
		if( Input.GetKeyDown( KeyCode.Alpha2 ) ) {
			WeaponID = 16;
		}else
		if( Input.GetKeyDown( KeyCode.Alpha3 ) ) {
			WeaponID = 17;
		}else
		if( Input.GetKeyDown( KeyCode.Alpha4 ) ) {
			WeaponID = 18;
		}else
		if( Input.GetKeyDown( KeyCode.Alpha5 ) ) {
			WeaponID = 19;
		}else
		if( Input.GetKeyDown( KeyCode.Alpha6 ) ) {
			WeaponID = 20;
		}else
		if( Input.GetKeyDown( KeyCode.Alpha7 ) ) {
			WeaponID = 21;
		}else
		if( Input.GetKeyDown( KeyCode.Alpha8 ) ) {
			WeaponID = 22;
		}
		else
		if( Input.GetKeyDown( KeyCode.Alpha9 ) ) {
			MonoSingleton<GameManager>.Instance.thisPlayer.CurrentMoneys += 1000;
			Messenger.Broadcast( MessageTypes.PlayerUpdateMoney );
		}else
		if( Input.GetKeyDown( KeyCode.Alpha0 ) ) {
			// Reads then inverts, so each press flips invincibility.
			bool isInvincible = MonoSingleton<GameManager>.Instance.thisPlayer.ControllPawn.IsInvincible;
			MonoSingleton<GameManager>.Instance.thisPlayer.ControllPawn.IsInvincible = !isInvincible;
		}else if (Input.GetKeyDown (KeyCode.F2)) {
			// Skill points are a float and are added without any broadcast.
			MonoSingleton<GameManager>.Instance.thisPlayer.CurrentSkillPoint += 100f;
		}
		
		// -1 means no weapon key was pressed this frame.
		if( null != MonoSingleton<GameManager>.Instance.thisPlayer && -1 < WeaponID ) {
			MonoSingleton<FactoryWeapons>.Instance.GiveOrSpawnWeapon( MonoSingleton<GameManager>.Instance.thisPlayer.ControllPawn, WeaponID );
		}
	}
}
