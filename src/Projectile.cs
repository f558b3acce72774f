/*
 * Carries out a fired projectile's outcomes through public entry points: ProcessTouch,
 * ProcessBounce and ProcessOutOfRange apply direct or area damage and effects, and ProcessFission
 * spawns child projectiles. impactedActor is set only for the length of a Process call so
 * doTakeFullDamage knows whom to hit. Children are copies of this object made by
 * FactoryProjectiles, reconfigured by processFissionFire as smaller, weaker projectiles that
 * cannot split again. doDestroyed ends a projectile, destroying fission children outright and
 * passing the rest to FactoryProjectiles.DestroyProjectile.
 */
using UnityEngine;
using System.Collections.Generic;

public class Projectile : MonoBehaviour
{
	[HideInInspector]public GameObject ProjectileClass;
	protected TrailRenderer TrailTemplate;
	protected ProjectileMoveComponent MoveComponent;

	/// <summary>
	/// Colliders already passed to Physics.IgnoreCollision, created on first use.
	/// </summary>
	protected List<Collider> ignoreCollisions;

	[HideInInspector]public bool bShouldExplode = false;
	/// <summary>
	/// When set, the explosion sphere skips damage to the Instigator, though its Rigidbody is still
	/// pushed.
	/// </summary>
	[HideInInspector]public bool bShouldExplode_NotSelf = false;
	[HideInInspector]public bool bShouldExplode_NotTeamed = false;

	/// <summary>
	/// Marks a child made by processFissionFire, which doDestroyed destroys instead of handing to
	/// the factory.
	/// </summary>
	[HideInInspector]public  bool isFissionProt = false;
	[HideInInspector]public  int AiTeam = GlobalConst.TEAM_FREE2ALL;
	/// <summary>
	/// Re-entry guard for doTakeRadiusDamage, true only while its damage loop runs.
	/// </summary>
	protected bool bCausedDamage = false;
	/// <summary>
	/// Used both as a degree threshold against Vector3.Angle and as the per-pair offset step in
	/// ProcessFission.
	/// </summary>
	[HideInInspector]public float FissionAngle = 0.15f;
	[HideInInspector]public int FissionNums = 6;
	/// <summary>
	/// Non-null only inside a Process call; doTakeFullDamage hits nothing while it is null.
	/// </summary>
	protected Targetable impactedActor;

	public GameObject ImpactHitFX;
	public GameObject ImpactEffect;
	public GameObject ImpactExplosive;

	public ATargetable Instigator { get; set; }
	[HideInInspector]public LayerMask TRACE_BULLET;

	[HideInInspector]public float HitDamage;
	[HideInInspector]public float HitRadius;
	[HideInInspector]public float HitMomentum;

	[HideInInspector]public float ExplosiveFactor;
	[HideInInspector]public float ExplosiveMomentum;

	void Awake()
	{
		TrailTemplate = GetComponentInChildren<TrailRenderer>();
		MoveComponent = GetComponent<ProjectileMoveComponent>();
	}

	/// <summary>
	/// A null target skips damage and effects, but the projectile is still ended.
	/// </summary>
	public void ProcessTouch(Targetable HitTarget, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
	{	
		if(null != HitTarget)
		{
			impactedActor = HitTarget;
			
			if(bShouldExplode) {
				doSpawnImpactExplode(HitTarget, HitLocation, HitDir);
				doHurtExplode(HitLocation, HitDir);
			}
			else {
				doSpawnImpactHitFX(HitTarget, HitLocation, HitDir);
				doHurtDamage(HitLocation, HitDir);
			}			
			impactedActor = null;
		}
		doDestroyed();
	}

	public void ProcessFission(Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
	{
		// Odd counts lose one: FissionNums 7 still gives 3 pairs.
		int pairCount = FissionNums / 2;
		// A normal within FissionAngle degrees of +X or -X spreads children along z, any other
		// along x; FissionAngle 0.15 with FissionNums 6 gives offsets 0.15, 0.30 and 0.45 on each
		// side.
		if (FissionAngle > Vector3.Angle (HitNormal, Vector3.right) || FissionAngle > Vector3.Angle(HitNormal, Vector3.left)) {
			for (int i = 1; i <= pairCount; i++) {
				Vector3 CalcDir = HitNormal;
				float offset = FissionAngle * i;
				float sideOffset = offset;
				// Once the offset reaches 1, the base flips to the reversed normal and the offset
				// restarts from offset-1.
				if (offset >= 1f) {
					// FissionAngle 0.4 at pair 3 gives offset 1.2, so sideOffset 0.2 from the
					// reversed normal.
					sideOffset = offset - 1f;
					CalcDir = HitNormal * (-1f);
				}
				Vector3 dirR = CalcDir + new Vector3 (0, 0, sideOffset);
				Vector3 dirL = CalcDir + new Vector3 (0, 0, -sideOffset);
				doSpawnFission (dirR, HitLocation, HitDir);
				doSpawnFission (dirL, HitLocation, HitDir);
			}
		} else {
			for (int i = 1; i <= pairCount; i++) {
				Vector3 CalcDir = HitNormal;
				float offset = FissionAngle * i;
				float sideOffset = offset;
				if (offset >= 1f) {
					sideOffset = offset - 1f;
					CalcDir = HitNormal * (-1f);
				}
				Vector3 dirR = CalcDir + new Vector3 (sideOffset, 0, 0);				
				Vector3 dirL = CalcDir + new Vector3 (-sideOffset, 0, 0);
				doSpawnFission (dirR, HitLocation, HitDir);
				doSpawnFission (dirL, HitLocation, HitDir);
			}
		}
	}

	/// <summary>
	/// Damages a living target without ending the projectile.
	/// </summary>
	public void ProcessBounce(Targetable HitTarget, Vector3 BounceDir, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir)
	{
		if(null != HitTarget)
		{
			if(HitTarget.IsAlive)
			{
				impactedActor = HitTarget;
				doHurtDamage(HitLocation, HitDir);
				impactedActor = null;
			}
		}
	}

	/// <summary>
	/// Each collider is registered once, and ignored against this object's own collider.
	/// </summary>
	public void ProcessIgnoreCollisions(Collider inCollider)
	{
		if(null == ignoreCollisions) {
			ignoreCollisions = new List<Collider>(); 
		}
		
		if(!ignoreCollisions.Contains(inCollider)) {
			ignoreCollisions.Add(inCollider);
			Physics.IgnoreCollision(GetComponent<Collider>(), inCollider);
		}
	}

	/// <summary>
	/// Explodes at the current position along the current velocity direction with no direct target,
	/// then ends the projectile.
	/// </summary>
	public void ProcessOutOfRange()
	{
		impactedActor = null;
		if(bShouldExplode) {
			Vector3 loc = transform.position;
			Vector3 dir = MoveComponent.Velocity.normalized;
			doSpawnImpactExplode(null, loc, dir);
			doHurtExplode(loc, dir);
		}
		doDestroyed();
	}

	/// <summary>
	/// Fission children are destroyed; others get their ignore list cleared before going to
	/// FactoryProjectiles.DestroyProjectile.
	/// </summary>
	protected void doDestroyed()
	{
		MoveComponent.isPauseAI = true;
		
		if(isFissionProt){
			DestroyObject(gameObject);
		}
		else
		{
			if(null != ignoreCollisions)
				ignoreCollisions.Clear();
			
			MonoSingleton<FactoryProjectiles>.Instance.DestroyProjectile(this.gameObject);
		}
	}

	protected void doSpawnFission(Vector3 InDir, Vector3 HitLocation, Vector3 HitDir)
	{
		// The child starts one unnormalised InDir away from the hit point, rotated so HitDir turns
		// onto InDir.
		Vector3 ImpactJitter = HitLocation + InDir;
		Quaternion SpawnRotation = Quaternion.FromToRotation(HitDir, InDir.normalized);
		
		GameObject spawnedProjectile = MonoSingleton<FactoryProjectiles>.Instance.CreateProjectile (this.gameObject, ImpactJitter, SpawnRotation);
		if (null != spawnedProjectile && null != spawnedProjectile.GetComponent<Projectile>())
		{
			processFissionFire(spawnedProjectile, InDir);
		}
	}

	protected void processFissionFire(GameObject SpawnedProjectile, Vector3 SpawnedDir)
	{
		// Damage, hit momentum, explosive factor and explosive momentum are halved while radius is
		// kept, so area damage HitDamage*ExplosiveFactor drops to a quarter: 40*2 = 80 becomes
		// 20*1 = 20.
		Projectile SpawnedProjectileComponent = SpawnedProjectile.GetComponent<Projectile>();
		ProjectileMoveComponent SpawnedMoveComponent = SpawnedProjectile.GetComponent<ProjectileMoveComponent>();

		SpawnedProjectileComponent.TRACE_BULLET = TRACE_BULLET;
		SpawnedProjectileComponent.Instigator = this.Instigator;

		SpawnedProjectileComponent.AiTeam = AiTeam;

		SpawnedProjectileComponent.isFissionProt = true;

		SpawnedProjectileComponent.HitDamage = HitDamage/2f;
		SpawnedProjectileComponent.HitRadius =HitRadius;
		SpawnedProjectileComponent.HitMomentum = HitMomentum/2f;

		SpawnedProjectileComponent.ExplosiveFactor = ExplosiveFactor/2f;
		SpawnedProjectileComponent.ExplosiveMomentum = ExplosiveMomentum/2f;

		SpawnedProjectileComponent.transform.localScale = transform.localScale * 0.7f; //缩小

		// Fission and bounce are switched off so children cannot split or bounce again.
		SpawnedMoveComponent.bShouldFission = false;
		SpawnedMoveComponent.bShouldBounceFission = false;

		SpawnedMoveComponent.IgnoreInstigatorCollisoin = this.MoveComponent.IgnoreInstigatorCollisoin;
		SpawnedMoveComponent.InitialMoveSpeed = this.MoveComponent.InitialMoveSpeed;
		SpawnedMoveComponent.MaxMoveSpeed = this.MoveComponent.MaxMoveSpeed;

		SpawnedMoveComponent.bShouldBounce = false;
		SpawnedMoveComponent.MaxBounceCount = 0;

		SpawnedMoveComponent.InitializeComponent(SpawnedDir.normalized, MoveComponent.MaxBoundDistance/2f); //半路爆炸
		// Runs after InitializeComponent, and only when an Instigator exists.
		if (SpawnedMoveComponent.IgnoreInstigatorCollisoin && null != Instigator)
		{
			SpawnedProjectileComponent.ProcessIgnoreCollisions(Instigator.GetComponent<Collider>());
		}
	}

	protected void doSpawnImpactHitFX(Targetable HitTarget, Vector3 HitLocation, Vector3 HitDir) {
		// Hit particles appear only on world geometry, placed 0.2 units back along the hit
		// direction.
		if(null == HitTarget || !HitTarget.IsWorldGeometry) return; 

		if(null != ImpactHitFX) {
			GameObject transParticle = MonoSingleton<FactoryProjectiles>.Instance.CreateHitFX(ImpactHitFX, HitLocation - HitDir.normalized*0.2f, Quaternion.identity);
			if(null != transParticle)
			    transParticle.SetActive(true);
		}
	}

	protected void doSpawnImpactExplode(Targetable HitTarget, Vector3 HitLocation, Vector3 HitDir) {
		// ImpactExplosive only gates the call; the explosion itself is requested from
		// ExplosionManager at HitLocation.
		if(null != ImpactExplosive) {
			MonoSingleton<ExplosionManager>.Instance.AddExplode(HitLocation);
		}
	}

	protected void doHurtDamage(Vector3 HitLocation, Vector3 HitDir)
	{
		if(HitDamage > 0f) {
			doTakeFullDamage(HitDamage, HitMomentum, HitLocation, HitDir);
		}
	}

	protected void doHurtExplode(Vector3 HitLocation, Vector3 HitDir)
	{
		// Needs both positive damage and radius; the amount is HitDamage times ExplosiveFactor,
		// pushed with HitMomentum, not ExplosiveMomentum.
		if(HitDamage > 0f && HitRadius > 0f) {
			doTakeRadiusDamage(HitDamage*ExplosiveFactor, HitRadius, HitMomentum, HitLocation, HitDir);
		}
	}

	/// <summary>
	/// Damage is rounded up, so 12.1 becomes 13; the causer is the Instigator's GameObject or null.
	/// </summary>
	protected virtual void doTakeFullDamage(float DamageAmount, float DamageMomentum, Vector3 HurtOrigin, Vector3 HitDir) {
		if(null != impactedActor) {
			GameObject dmgCauser = Instigator != null ? Instigator.gameObject : null;
			impactedActor.TakeDamage(Mathf.CeilToInt(DamageAmount), dmgCauser, HurtOrigin, HitDir*DamageMomentum);
		}
	}

	/// <summary>
	/// Hits impactedActor in full, then each ATargetable on a TRACE_BULLET collider in the sphere
	/// with linear falloff by Size2D distance: radius 4 and distance 1 give factor 0.75, so 40
	/// becomes 30; returns false while already running.
	/// </summary>
	protected virtual bool doTakeRadiusDamage(float DamageAmount, float DamageRadius, float DamageMomentum, Vector3 HurtOrigin, Vector3 HitDir) {
		if(bCausedDamage) 
			return false;
		bCausedDamage = true;
		
		doTakeFullDamage(DamageAmount, DamageMomentum, HurtOrigin, HitDir);
		
		Collider[] insideList = Physics.OverlapSphere(HurtOrigin, DamageRadius, TRACE_BULLET);
		GameObject dmgCauser = Instigator != null ? Instigator.gameObject : null;
		foreach (Collider col in insideList)
		{				
			ATargetable InTarget = col.GetComponentInParent<ATargetable>();
			if(null != InTarget) {
				if(!bShouldExplode_NotSelf || InTarget != Instigator) {
					float Dist = ((InTarget.Location - HurtOrigin)).Size2D();
					float Factor = Mathf.Clamp(1f - Dist/DamageRadius, 0f, 1f);
					if(Factor > 0f) {
						InTarget.TakeDamage(Mathf.CeilToInt(DamageAmount * Factor), dmgCauser, HurtOrigin, HitDir*DamageMomentum*Factor);
					}
				}
				
				var targetBody = InTarget.GetComponent<Rigidbody>();
				if(null != targetBody) {
					// A random push between 0.5 and 1.5 times ExplosiveMomentum, centred on this
					// projectile's position rather than HurtOrigin.
					float calcMomentum = ExplosiveMomentum + (Random.Range(0f, 1f)-0.5f)*ExplosiveMomentum;
					targetBody.AddExplosionForce(calcMomentum, transform.position, DamageRadius, 0.5f);
				}
			}
		}
		// Reset so the next explosion of this object is not blocked.
		bCausedDamage = false;
		return true;
	}
}
