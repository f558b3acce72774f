/*
 * Keeps up to limitSpawn monsters alive around this object. SpawnMonster fills one empty slot per
 * call and re-invokes itself every spawnTimer seconds until the count reaches the limit, and the
 * MonsterDie listener frees the dead monster's slot and schedules another spawn. IDBattleFront of
 * -1 makes field monsters; any other value sets them up as footmen pushing that battle front.
 */
using UnityEngine;

public class AISpawner : MonoBehaviour {
	public int[]    monsterList;
	public float    spawnTimer;
	protected AIMonster[]  spawnList;
	public int	    limitSpawn;
	public float	areaRadius;
	public bool		ShowArea;
	public Color    areaColor;
	public bool		IDReversed = false;
	
	public int		spawnRD1 = 10;		
	public int		spawnRD2 = 20;
	public int		IDBattleFront = -1;
	public int		IDTeam = GlobalConst.TEAM_NEUTRAL;

	private bool IsFieldMonster { get { return -1 == IDBattleFront; } }
	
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
		// Cancelling first keeps the death listener and the self-rescheduling from stacking
		// several pending spawns.
		CancelInvoke("SpawnMonster");
		for(int i = 0; i < spawnList.Length; i++) {
			AIMonster thisInstan = spawnList[i];
			if(null == thisInstan) {
				int typeIndex;
				// Type by total spawn count: every spawnRD2-th spawn, the first included, uses
				// type 2, other spawnRD1-th spawns type 1, the rest type 0; with 10 and 20, spawns
				// 0, 20 and 40 get 2 while 10 and 30 get 1.
				if(countTotalSpawn % spawnRD1 == 0) {
					typeIndex = 1;
				}
				else {
					typeIndex = 0;
				}
				
				if(countTotalSpawn % spawnRD2 == 0) {
					typeIndex = 2;
				}
				
				RandomPosition();
				ACharacter thisSpawn = MonoSingleton<FactoryPawns>.Instance.CreateMonsterByID( monsterList[typeIndex], randomSpawnVector, Quaternion.identity );
				thisInstan = thisSpawn.GetComponent<AIMonster>();
				spawnList[i] = thisInstan;
				thisInstan.Possess( thisSpawn );
				// Set before Respawn, which is where AIMonster spawns its default weapon.
				if(typeIndex == 2) {
					int wid = MonoSingleton<FactoryWeapons>.Instance.RandomWeaponID( true, true, true );
					Weapon weapon = MonoSingleton<FactoryWeapons>.Instance.GetWeaponClass(wid);
					thisInstan.GParamPtr.WeaponDefault = weapon.gameObject;
				}
				
				
				thisInstan.Respawn();
				thisInstan.AiTeam = IDTeam;
				
				MonoSingleton<GameManager>.Instance.thisGMode.AllControllers.Add( thisInstan );
				
				if( !IsFieldMonster ) {
					AIThinkHelper.Resetup_FootMan( thisInstan.ThinkerPtr );
					thisInstan.GParamPtr.bShouldDropHealth	= false;
					thisInstan.GParamPtr.bShouldDropAmmo	= false;
					thisInstan.GParamPtr.IsBoss					= false;
					thisInstan.GParamPtr.IsElite				= false;
					thisInstan.ThinkerPtr.PushEval_BattleFront( IDBattleFront, IDReversed );
				} else {
					AIThinkHelper.Resetup_Monster( thisInstan.ThinkerPtr );
				}
				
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
		// Sin and Cos take radians, so the point lies on the circle of radius areaRadius, not
		// inside it.
		randomAngle = UnityEngine.Random.Range(0f, 91f);
		
		randomSpawnVector.x = Mathf.Sin(randomAngle) * areaRadius + transform.position.x;
		randomSpawnVector.z = Mathf.Cos(randomAngle) * areaRadius + transform.position.z;
		randomSpawnVector.y = transform.position.y;
		return randomSpawnVector;
	}

	/// <summary>
	/// Without ShowArea the area is drawn only while selected, in a fixed translucent teal.
	/// </summary>
	private void OnDrawGizmosSelected() {
		if(!ShowArea) {
			Gizmos.color = new Color(0,0.5f,0.5f,0.3f);
		    Gizmos.DrawSphere(transform.position, areaRadius);
		}
	}
	
	private void OnDrawGizmos() {
		if(ShowArea) {
			Gizmos.color = areaColor;
			Gizmos.DrawSphere(transform.position, areaRadius);
		}
	}
	
}
