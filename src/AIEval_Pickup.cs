/*
 * Rates how much an agent wants a dropped pickup and then sends it there. checkClosestDropped
 * scans the game mode's unhidden dropped pickups, keeps the nearest one whose type matches, stores
 * its transform in needPickup and returns a normalized distance, or -1 when none matches. Each
 * CalculateRating divides a desire term by that distance, clamps it to 0..1 and scales it by the
 * bias. GiveGoal then moves toward needPickup, so it depends on CalculateRating having just run,
 * and it clears the field afterwards.
 */
using UnityEngine;

public abstract class AIEval_Pickup : AIEvaluator {
	protected string needPickupType = null;
	protected Transform needPickup = null;

	public AIEval_Pickup(float aBias, string aPickupType) : base(aBias) {
		needPickupType = aPickupType;
		needPickup = null;
	}

	/// <summary>
	/// Matches when the configured type equals the pickup's DPClass, ignoring case; subclasses can
	/// add further conditions.
	/// </summary>
	protected virtual bool checkDroppedType(AIAgent aCtl, DroppedPickup pickup) {
		return (0 == string.Compare(needPickupType, pickup.DPClass, true));
	}

	protected float checkClosestDropped(AIAgent aCtl) {
		Vector3 at = aCtl.Location;
		const float MAX_DIST = 500.0f;
		const float MIN_DIST = 50.0f;
		DroppedPickup closest = null;
		// Start value 100000, so a matching pickup farther away than that is never chosen.
		float closestDist = 100000.0f;
		// Cleared first so that a scan finding nothing leaves no target from an earlier call.
		needPickup = null;

		foreach(DroppedPickup pickup in GameManager.Instance.thisGMode.AllDroppedPickups) {
			if(pickup.HasHidden) continue;
			float curDist = (at - pickup.transform.position).Size2D();
			if(checkDroppedType(aCtl, pickup) && (curDist < closestDist)) {
				closestDist = curDist;
				closest = pickup;
			}
		}

		if(null != closest) {
			needPickup = closest.transform;
			// Clamping to 50..500 and then scaling by 1/500 gives 0.1..1.0. For example, 20 units
			// becomes 0.1 and 250 becomes 0.5, so callers dividing by this never divide by zero,
			// and the nearest pickups gain at most tenfold.
			closestDist = Mathf.Clamp(closestDist, MIN_DIST, MAX_DIST);
			const float ratio = (1.0f/MAX_DIST);
			return (closestDist * ratio);
		}
		// -1 means no match; callers only use the result when it is zero or more.
		return -1.0f;
	}
}

/*AIEVAL_PICKUP_AMMO*****************************************************************/
public class AIEval_PickupAmmo : AIEval_Pickup {
	public AIEval_PickupAmmo(float aBias, string aPickupType) : base(aBias, aPickupType) {
	}

	/// <summary>
	/// An ammo pickup counts only if it passes the type test, has a DroppedPickup_Ammo component
	/// and fits the current weapon's ammo class, and only while that weapon lacks infinite spare
	/// ammo.
	/// </summary>
	protected override bool checkDroppedType(AIAgent aCtl, DroppedPickup pickup) {
		DroppedPickup_Ammo ammoPickup = pickup.GetComponent<DroppedPickup_Ammo>();
		if(base.checkDroppedType(aCtl, pickup) && (null != ammoPickup)) {
			Weapon weapon = aCtl.ControllPawn.CurrWeapon;
			if((null != weapon) && !weapon.HasInfiniteSpareAmmo() && ammoPickup.IsAmmoClass(weapon.WeaponAmmoClass)) {
				return true;
			}
		}
		return false;
	}

	public override float CalculateRating(AController aCtl) {
		AIAgent ag = aCtl as AIAgent;
		const float maxDesire = 0.15f;
		float closestDist = checkClosestDropped(ag);
		if(0.0f <= closestDist) {
			//determine if picking this object up is worth it...
			float healthRating = ag.BotRatingHealth();
			float weaponRating = ag.BotRatingWeapon(needPickupType);
			// Worked example: health rating 1, weapon rating 0.5 and distance ratio 0.5 give
			// 0.15*1*0.5/0.5 = 0.15 before the clamp and the bias.
			float fRating = (maxDesire * healthRating * (1.0f - weaponRating)) / closestDist;
			fRating = Mathf.Clamp01(fRating);
			fRating *= desiredBias;
			return fRating;
		}
		return 0.0f;
	}

	public override void GiveGoal(AController aCtl) {
		AIAgent agent = aCtl as AIAgent;
		// Adds a move only when no move goal is already present and the last scan found a pickup.
		if(agent.ThinkerPtr.IsNotPresent(AI_GOAL.MOVE_TO_POSITION) && (null != needPickup)) {
			agent.ThinkerPtr.AddGoal_MoveToPosition(needPickup.position);
		}
		// Cleared so the next GiveGoal cannot reuse this target without a fresh CalculateRating.
		needPickup = null;
	}
}

/*AIEVAL_PICKUP_HEALTH***************************************************************/
public class AIEval_PickupHealth : AIEval_Pickup {
	protected string needWeaponType = null;

	public AIEval_PickupHealth(float aBias) : base(aBias, "health") {
	}

	public override float CalculateRating(AController aCtl) {
		AIAgent ag = aCtl as AIAgent;
		const float maxDesire = 0.2f;
		float closestDist = checkClosestDropped(ag);
		if(0.0f <= closestDist) {
			//determine if picking this object up is worth it...
			float healthRating = ag.BotRatingHealth();
			// A lower health rating raises the desire: rating 0.2 at ratio 0.1 gives 0.2*0.8/0.1 =
			// 1.6, which clamps to 1.
			float fRating = (maxDesire * (1.0f - healthRating)) / closestDist;
			fRating = Mathf.Clamp01(fRating);
			fRating *= desiredBias;
			// The difficulty ratio is applied after the clamp, so the returned value can exceed 1.
			fRating *= Singleton<GlobalDifficulty>.Instance.Ratio_PickupHealth;
			return fRating;
		}
		return 0.0f;
	}

	public override void GiveGoal(AController aCtl) {
		AIAgent agent = aCtl as AIAgent;
		if(agent.ThinkerPtr.IsNotPresent(AI_GOAL.MOVE_TO_POSITION)) {
			// Expects needPickup to have been set by the CalculateRating call just before.
			agent.ThinkerPtr.AddGoal_MoveToPosition(needPickup.position);
		}
		needPickup = null;
	}
}

/*AIEVAL_PICKUP_MONEY****************************************************************/
public class AIEval_PickupMoney : AIEval_Pickup {
	public AIEval_PickupMoney(float aBias) : base(aBias, "money") {
	}

	public override float CalculateRating(AController aCtl) {
		AIAgent ag = aCtl as AIAgent;
		const float maxDesire = 0.3f;
		float closestDist = checkClosestDropped(ag);
		if(0.0f <= closestDist) {
			//determine if picking this object up is worth it...
			float fRating = maxDesire / closestDist;
			fRating = Mathf.Clamp01(fRating);
			fRating *= desiredBias;
			return fRating;
		}
		return 0.0f;
	}

	public override void GiveGoal(AController aCtl) {
		AIAgent agent = aCtl as AIAgent;
		if(agent.ThinkerPtr.IsNotPresent(AI_GOAL.MOVE_TO_POSITION)) {
			agent.ThinkerPtr.AddGoal_MoveToPosition(needPickup.position);
		}
		needPickup = null;
	}
}

/*AIEVAL_PICKUP_WEAPON***************************************************************/
public class AIEval_PickupWeapon : AIEval_Pickup {
	public AIEval_PickupWeapon(float aBias, string weaponType) : base(aBias, weaponType) {
	}

	public override float CalculateRating(AController aCtl) {
		AIAgent ag = aCtl as AIAgent;
		const float maxDesire = 0.15f;
		float closestDist = checkClosestDropped(ag);
		if(0.0f <= closestDist) {
			//determine if picking this object up is worth it...
			float healthRating = ag.BotRatingHealth();
			float weaponRating = ag.BotRatingWeapon(needPickupType);
			float fRating = (maxDesire * healthRating * (1.0f - weaponRating)) / closestDist;
			fRating = Mathf.Clamp01(fRating);
			fRating *= desiredBias;
			// Scaled by the weapon-pickup difficulty ratio after the clamp, as health is.
			fRating *= Singleton<GlobalDifficulty>.Instance.Ratio_PickupWeapon;
			return fRating;
		}
		return 0.0f;
	}

	public override void GiveGoal(AController aCtl) {
		AIAgent agent = aCtl as AIAgent;
		if(agent.ThinkerPtr.IsNotPresent(AI_GOAL.MOVE_TO_POSITION)) {
			agent.ThinkerPtr.AddGoal_MoveToPosition(needPickup.position);
		}
		needPickup = null;
	}
}
