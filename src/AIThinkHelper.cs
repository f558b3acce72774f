/*
 * Static presets that rebuild a thinker's evaluator list for one kind of agent. Each filled preset
 * clears EvalList and adds evaluators with independent random biases, so agents of one kind differ
 * in how strongly they weigh each choice. Resetup_MonsterDog leaves the list as it was.
 */
using UnityEngine;
using System;

public static class AIThinkHelper {
	public static void Resetup_FreeAll(AIGoal_Thinker aiThinker) {
		const float minWobble = 0.5f;
		const float maxWobble = 1.5f;
		// Float Random.Range includes both ends, so each bias lies in 0.5..1.5.
		float randAmmoWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randHealthWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randWeaponWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randExploreWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randThinkWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		aiThinker.EvalList.Clear();
		aiThinker.EvalList.Add(new AIEval_PickupHealth(randHealthWobble));
		aiThinker.EvalList.Add(new AIEval_Explore(randExploreWobble));
		aiThinker.EvalList.Add(new AIEval_Combat(randThinkWobble));
		// The strings "ammo" and "weapon" become the types that checkClosestDropped compares with
		// DPClass, ignoring case.
		aiThinker.EvalList.Add(new AIEval_PickupAmmo(randAmmoWobble, "ammo"));
		aiThinker.EvalList.Add(new AIEval_PickupWeapon(randWeaponWobble, "weapon"));
	}

	/// <summary>
	/// Leaves out the explore and weapon evaluators, so these agents rate only health, combat and
	/// ammo.
	/// </summary>
	public static void Resetup_Dota(AIGoal_Thinker aiThinker) {
		const float minWobble = 0.5f;
		const float maxWobble = 1.5f;
		float randAmmoWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randHealthWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randWeaponWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randExploreWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randThinkWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		aiThinker.EvalList.Clear();
		aiThinker.EvalList.Add(new AIEval_PickupHealth(randHealthWobble));
		aiThinker.EvalList.Add(new AIEval_Combat(randThinkWobble));
		aiThinker.EvalList.Add(new AIEval_PickupAmmo(randAmmoWobble, "ammo"));
	}

	/// <summary>
	/// Only explore and combat are rated; no pickup evaluators are added.
	/// </summary>
	public static void Resetup_Monster(AIGoal_Thinker aiThinker) {
		const float minWobble = 0.5f;
		const float maxWobble = 1.5f;
		float randExploreWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		float randThinkWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		aiThinker.EvalList.Clear();
		aiThinker.EvalList.Add(new AIEval_Explore(randExploreWobble));
		aiThinker.EvalList.Add(new AIEval_Combat(randThinkWobble));
	}

	public static void Resetup_MonsterDog(AIGoal_Thinker aiThinker) {
	}

	/// <summary>
	/// Combat is the only evaluator, so these agents rate neither pickups nor exploring.
	/// </summary>
	public static void Resetup_FootMan(AIGoal_Thinker aiThinker) {
		const float minWobble = 0.5f;
		const float maxWobble = 1.5f;
		float randThinkWobble = UnityEngine.Random.Range(minWobble, maxWobble);
		aiThinker.EvalList.Clear();
		aiThinker.EvalList.Add(new AIEval_Combat(randThinkWobble));
	}
}
