/*
 * Same slot-based spawning loop as AISpawner, without battle fronts: a MonsterDie listener frees
 * slots, and SpawnMonster fills one empty slot per call and reschedules itself while fewer than
 * limitSpawn are alive. Each spawn takes a uniformly random entry of monsterList, gets a random
 * weapon as its default, and is set up as a plain monster.
 */
using UnityEngine;

public class AISpawner_Boss : MonoBehaviour {
	public int[]    monsterList;
	public float    spawnTimer;
	protected AIMonster[]  spawnList;
	public int	    limitSpawn;
	public float	areaRadius;
	public bool		ShowArea;
	public Color    areaColor;
	
	public int		IDTeam = GlobalConst.TEAM_NEUTRAL;
	
	//------------------------------------------------
	private Vector3 randomSpawnVector;
	private float		randomAngle;
	private int			countSpawn;
	private int			countTotalSpawn;
	
	//------------------------------------------------
	private void Start() {
		spawnList	= new AIMonster[limitSpawn];
		
		Invoke("SpawnMonster", 1f);
		
		Messenger<AIMonster>.AddListener( MessageTypes.MonsterDie, delegate (AIMonster thisMonster) {
			for(int i=0; i<spawnList.Length; i++) {
				if(spawnList[i] == thisMonster) {
					countSpawn--;
					spawnList[i] = null;
					Invoke("SpawnMonster", spawnTimer);
					break;
				}
			}
		});
	}
	
	private void SpawnMonster () {
		CancelInvoke("SpawnMonster");
		for(int i = 0; i < spawnList.Length; i++) {
			AIMonster thisInstan = spawnList[i];
			if(null == thisInstan) {
				int typeIndex ;
				// Integer Random.Range excludes the maximum, so any index of monsterList can be
				// picked.
				typeIndex = UnityEngine.Random.Range(0,monsterList.Length);
				
				RandomPosition();
				ACharacter thisSpawn = MonoSingleton<FactoryPawns>.Instance.CreateMonsterByID( monsterList[typeIndex], randomSpawnVector, Quaternion.identity );
				thisInstan = thisSpawn.GetComponent<AIMonster>();
				spawnList[i] = thisInstan;
				thisInstan.Possess( thisSpawn );

                // The weapon is set before Respawn, which spawns the default weapon.
                int wid = MonoSingleton<FactoryWeapons>.Instance.RandomWeaponID(true, true, true);
                Weapon weapon = MonoSingleton<FactoryWeapons>.Instance.GetWeaponClass(wid);
				thisInstan.GParamPtr.WeaponDefault = weapon.gameObject;
				
				thisInstan.Respawn();
				// The team is assigned after Respawn and before the controller is registered with
				// the game mode.
				thisInstan.AiTeam = IDTeam;
				
				MonoSingleton<GameManager>.Instance.thisGMode.AllControllers.Add( thisInstan );
				
				AIThinkHelper.Resetup_Monster ( thisInstan.ThinkerPtr );
				countSpawn++;
				countTotalSpawn++;
				break;
			}
		}
		
		if(countSpawn < limitSpawn) {
			Invoke("SpawnMonster", spawnTimer);
		}
	}
	
	private Vector3 RandomPosition() {
		// The angle is in radians; the point lands on the circle's edge at areaRadius.
		randomAngle = UnityEngine.Random.Range(0f, 91f);
		
		randomSpawnVector.x = Mathf.Sin(randomAngle) * areaRadius + transform.position.x;
		randomSpawnVector.z = Mathf.Cos(randomAngle) * areaRadius + transform.position.z;
		randomSpawnVector.y = transform.position.y;
		return randomSpawnVector;
	}
	
	private void OnDrawGizmosSelected() {
		if(!ShowArea) {
			Gizmos.color = new Color(0,0.5f,0.5f,0.3f);
		    Gizmos.DrawSphere(transform.position, areaRadius);
		}
	}
	
	/// <summary>
	/// With ShowArea on, the sphere is drawn in areaColor at all times.
	/// </summary>
	private void OnDrawGizmos() {
		if(ShowArea) {
			Gizmos.color = areaColor;
			Gizmos.DrawSphere(transform.position, areaRadius);
		}
	}
	
}
