/*
 * Respawns a monster with its default weapon on infinite spare ammo; on death it hides after 0.7 s
 * and broadcasts MonsterDie, which the spawners use to free its slot.
 */
using UnityEngine;

public class AIMonster : AIAgent {
	public override void Respawn() {
		base.Respawn();
		SpawnDefaultWeapon();
		if (null != ControllPawn.CurrWeapon) {
			ControllPawn.CurrWeapon.AmmunitionComponent.HasInfiniteSpareAmmo = true;
		}
	}
	
	
	//------------------------------------------------
	public override void NotifyPawnDied( AController dmgKiller ) {
		base.NotifyPawnDied(dmgKiller);
		StartCoroutine(doDelayAction(0.7f, delegate {
			gameObject.SetActive(false);
			Messenger<AIMonster>.Broadcast( MessageTypes.MonsterDie, this);
			
			//-- Make delay and remove all action
			StopAllCoroutines();
		}));
	}
}
