/*
 * Returns scripted pawn and weapon IDs for the first plays, indexed by play count, or -1 past the
 * script.
 */
using UnityEngine;

public class NewComberTutorial : Singleton<NewComberTutorial>
{
	public NewComberTutorial()
	{
	}
	
	public int Random_PlayerPawnID(int begunPlayCount)
	{
		int pawnID = -1;

		int[] pawnIDs = {1, 1, 3, 2, 3};
		if (begunPlayCount < pawnIDs.Length)
			pawnID = pawnIDs [begunPlayCount];

		return pawnID;
	}

	public int Random_PlayerWeaponID(int begunPlayCount)
	{
		int weaponID = -1;

		int[] weapons = {11, 12, 11};
		// Counts 0 to 2 read the table; 3 picks 13 when Random.Range(0, 100) exceeds 50 (49 of 100
		// values), else 14; 4 gives 12.
		if (begunPlayCount < weapons.Length)
			weaponID = weapons [begunPlayCount];
		else if (begunPlayCount < 4)
			weaponID = (Random.Range(0, 100) > 50) ? 13 : 14;
		else if (begunPlayCount < 5)
			weaponID = 12;

		return weaponID;
	}
}
