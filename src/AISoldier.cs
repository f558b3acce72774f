/*
 * Bot soldier behaviour layered on AIAgent: on paced timers it switches weapons by range and ammo,
 * randomly buys weapon upgrades with its money, and randomly uses its Q skill, all gated by
 * GlobalDifficulty settings. The timers are created in Respawn, so the FixedUpdate analyses depend
 * on Respawn having run first.
 */
using UnityEngine;

public class AISoldier : AIAgent {
	protected TManufacturerManager currManufacturerManager;
	
	protected RegulatorTimer rtModifier;
	protected RegulatorTimer rtWeapons;
	protected RegulatorTimer rtUseSkill;

	public int IDBattleFront = 0;

	//------------------------------------------------
	public override void Awake() {
		base.Awake();
		this.currManufacturerManager = new TManufacturerManager();
	}

	public override void Respawn() {
		base.Respawn();
		// Timers are rebuilt on each respawn from the current goal parameters.
		this.rtWeapons		= new RegulatorTimer( goalParams.TimePS_Weapons );
		this.rtModifier		= new RegulatorTimer( goalParams.TimePS_ModifyWeapon );
		this.rtUseSkill		= new RegulatorTimer (goalParams.TimePS_UsedSkill);
	}

	public override void FixedUpdate() {
		base.FixedUpdate();

		if( IsAlive && !IsPauseAI ) {
			doBotAnalysis_ChooseWeapon();
			doBotAnalysis_ModifierWeapon();
			doBotAnalysis_UseSkill ();
		}
	}

	
	//------------------------------------------------
	public override void NotifyPawnDied( AController dmgKiller ) {
		base.NotifyPawnDied(dmgKiller);
		StartCoroutine(doDelayAction(1f, delegate {
			Messenger<AIAgent>.Broadcast( MessageTypes.SoldierDie, this);
			
			//-- Make delay and remove all action
			StopAllCoroutines();
		}));
	}

	//--------------------------------

	protected void doBotAnalysis_UseSkill() {
		if( !this.rtUseSkill.IsReady() ) {
			return;
		}

		// The roll is 0 to 99, so Ratio_UseSkill acts as a percent chance: 30 lets 30 of 100 rolls
		// through.
		int roll = UnityEngine.Random.Range(0,100);
		if (roll >= Singleton<GlobalDifficulty>.Instance.Ratio_UseSkill) {
			return;
		}

		if (null != this.ControllPawn && ControllPawn.IsAlive) {
			UseQSkill ();
		}

	}
	protected void doBotAnalysis_ChooseWeapon() {
		if (!goalParams.EnablePS_Weapons || !this.rtWeapons.IsReady()) {
			return;
		}

		if( !IsTargetPresent ) {
			if (Singleton<GlobalDifficulty>.Instance.Enable_SwitchFirstWeapon) {
				ControllPawn.SwitchFirstWeapon();
			}
			return;
		}

		if (Singleton<GlobalDifficulty>.Instance.Enable_SwitchWeapon) {
			float thisDist2D = (Location - currEnemy.Location).Size2D();
			// Takes the first equipped weapon that reaches the target, has finite spare ammo and
			// an ammo rating above 0.5; if none qualifies, it falls back to the first weapon when
			// allowed.
			foreach( Weapon thisWeapon in ControllPawn.AllEquipWeapon ) {
				if( thisWeapon.FireRange >= thisDist2D && !thisWeapon.HasInfiniteSpareAmmo() ) {
					if( 0.5f < doBotAmmoRating( thisWeapon ) ) {
						ControllPawn.SwitchWeapon( thisWeapon );
						return;
					}
				}
			}
		}

		if (Singleton<GlobalDifficulty>.Instance.Enable_SwitchFirstWeapon) {
			ControllPawn.SwitchFirstWeapon();
		}
	}
	
	protected void doBotAnalysis_ModifierWeapon() {
		if( !this.rtModifier.IsReady() || !Singleton<TManufacturer_DataTable>.Instance.IsLoaded ) { return; }

		if( null != this.ControllPawn && null != this.ControllPawn.CurrWeapon ) {
			Weapon thisWeapon = ControllPawn.CurrWeapon;
			// Random.Range(1,100) yields 1 to 99, so a ratio of 50 passes on 49 of 99 rolls.
			int roll = UnityEngine.Random.Range(1,100);
			if( !thisWeapon.HasInfiniteSpareAmmo() && roll < Singleton<GlobalDifficulty>.Instance.Ratio_ModifierWeapon ) {
				this.doModifyBestWeapon();
			}
		}		
	}

	protected void doModifyBestWeapon() {
		Weapon thisWeapon = ControllPawn.CurrWeapon;

		TManufacturer_WeaponModifier thisModifier = this.currManufacturerManager.GetWeaponModifier(thisWeapon);
		// Checks up to three upgrade slots in order; -1 ends the list, and only the first
		// affordable upgrade is bought per call.
		for(int i=0; i<3; i++) {
			int prop_id = thisModifier.AllUplvlMap[i];
			if(prop_id == -1) {
				break;
			}
			
			TManufacturer_TPropertys prop = thisModifier.AllProps[prop_id];
			if(prop.Price <= this.currentMoneys) {
				// The price is copied before the modifier is changed, and money is deducted only
				// after the upgrade is applied.
				int price = prop.Price;
				thisModifier.TryRemove(i, prop_id);
				thisModifier.ApplyShuffle();
				thisModifier.ApplyModify(this, prop.ID);
				this.currentMoneys -= price;
				break;
			}
		}
		
		// Writes the field back through the property, which only clamps it at 0: the field already
		// holds the new value, so no money-changed event fires.
		this.CurrentMoneys = this.currentMoneys;
	}
}
