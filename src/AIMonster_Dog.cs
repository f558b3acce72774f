/*
 * Melee monster that rushes the nearest target and explodes. Each physics tick, while alive and
 * not paused, it marks valid controllers as noticed, picks a wander or follow goal, sets currEnemy
 * to the nearest noticed target, and detonates once that enemy is close. The blast deals falloff
 * damage and knockback to colliders on the TRACE_BULLET layers.
 */
using UnityEngine;
using System.Collections.Generic;
using PathFinder2D;

public class AIMonster_Dog : AIMonster {
	[SerializeField]	protected LayerMask	TRACE_BULLET;

	public override void FixedUpdate() {
		base.FixedUpdate();

		if( IsAlive && !IsPauseAI ) {
			doDogAnalysis_UpdateTarget();
			doDogAnalysis_CheckGoal();
			doDogAnalysis_CheckTarget();
			doDogAnalysis_CheckExplosion();
		}
	}

	/// <summary>
	/// Clears every noticed entry and, if Other passes isValidTarget, leaves it as the only one,
	/// already marked shootable; an invalid Other leaves the list empty.
	/// </summary>
	public void SetForceTarget( AController Other ) {
		NoticedList.Clear();
		if( isValidTarget(Other) ) {
			NoticedTarget foundTarget = new NoticedTarget();
			NoticedList.Add( Other, foundTarget );
			foundTarget.WithinShootable = true;
			foundTarget.LastSensedPosition = Other.Location;
			foundTarget.TimeLastSensed = Time.time;
		}
	}
	
	protected override void doUpdateBehavior() {
		Vector3 thisForce = goalBehavior.CalculateForce();
		MoveTowards( thisForce );
		
		// Facing uses the goal's target point flattened to the ground plane, so the dog turns only
		// around its vertical axis.
		Vector3 moveDir = goalBehavior.TargetPos - Location;
		moveDir.y	= 0f;
		RotateTowards( moveDir ); 
	}
	
	protected void doDogAnalysis_CheckGoal() {
		if( rtArbitration.IsReady() ) {
			if( !IsTargetPresent ) {
				ThinkerPtr.AddGoal_Wander();
			} else {
				ThinkerPtr.AddGoal_FollowTarget();
			}
		}
	}
	
	protected void doDogAnalysis_UpdateTarget() {
		if( !rtVision.IsReady() ) { return; }
		
		// Apart from isValidTarget no sight test is made here, so each vision tick marks every
		// valid controller as seen.
		List<AController> allControllers = MonoSingleton<GameManager>.Instance.thisGMode.AllControllers;
		foreach(AController thisTarget in allControllers) {
			if( isValidTarget( thisTarget ) ) {
				if( !NoticedList.ContainsKey(thisTarget) ) {
					NoticedList.Add( thisTarget, new NoticedTarget() );
				}
				
				NoticedTarget foundTarget = NoticedList[thisTarget];
				foundTarget.WithinShootable = true;
				foundTarget.TimeLastSensed = Time.time;
				foundTarget.LastSensedPosition = thisTarget.Location;
				foundTarget.TimeLastVisible = Time.time;
				foundTarget.WithinFOV = true;
				foundTarget.TimeBecameVisible = foundTarget.TimeLastVisible;
			}
		}
	}

	protected void doDogAnalysis_CheckTarget() {
		if(!rtTargeting.IsReady()) { return; }

		// Starting at 10 means only targets nearer than 10 units on the plane can be chosen; if
		// none is, currEnemy becomes null.
		float closestDist = 10f;
		float currTime = Time.time;
		AController foundEnemy = null;

		foreach(KeyValuePair<AController, NoticedTarget> entry in NoticedList) {
			
			AController enemyController = entry.Key;
			if( !isValidTarget( enemyController ) ) {
				continue;
			}

			float dist = (enemyController.Location - Location).Size2D();
			if( dist < closestDist ) {
				closestDist = dist;
				foundEnemy = enemyController;
			}
		}
		
		currEnemy = foundEnemy;
	}
	
	protected void doDogAnalysis_CheckExplosion() {
		if(null == currEnemy) { return; }

		//-- Handle to explosion
		Vector3 enemyLoc = currEnemy.Location;
		float dist = (enemyLoc - Location).SizeSquared2D();
		// This is a squared distance, so the trigger range is about 1.14 units.
		if( dist <= 1.3f ) {
			MonoSingleton<ExplosionManager>.Instance.AddExplode( Location );
			doTakeRadiusDamage( ControllPawn.MaxHealth, 3f, ControllPawn.MaxHealth, Location, MovementComponent.Velocity.normalized );
		}
	}

	protected void doTakeRadiusDamage(float DamageAmount, float DamageRadius, float DamageMomentum, Vector3 HurtOrigin, Vector3 HitDir) {
		Collider[]	hitColliders	= Physics.OverlapSphere(HurtOrigin, DamageRadius, this.TRACE_BULLET);
		int numHitColliders = hitColliders.Length;
		for( int n=0; n < numHitColliders; ++n ) {
			ATargetable	thisHitTarget = hitColliders[n].GetComponentInParent<ATargetable>();
			if(null != thisHitTarget) {
				if( thisHitTarget != OwnerInstigator.ControllTarget ) {
					float BlastDist = (thisHitTarget.Location - HurtOrigin).Size2D();
					// Linear falloff: with radius 3 and a target 1.5 units away the scale is 0.5,
					// so 100 damage becomes 50; at 3 or more units nothing is dealt.
					float DamageScale	= Mathf.Clamp(1f - (BlastDist / DamageRadius), 0f, 1f);
					if( DamageScale > 0f ) {
						thisHitTarget.TakeDamage( Mathf.CeilToInt(DamageAmount * DamageScale), OwnerInstigator.gameObject, HurtOrigin, Vector3.zero );
					}
				}
			
				Rigidbody rigid = thisHitTarget.GetComponent<Rigidbody>();
				if( null != rigid ) {
					// The random spread gives an impulse between 0.5 and 1.5 times DamageMomentum.
					float ImpulseMag	= DamageMomentum + (UnityEngine.Random.Range(0f, 1f) - 0.5f) * DamageMomentum;
					rigid.AddExplosionForce( ImpulseMag, transform.position, DamageRadius, 0.5f );
				}
			}
		}
	}
}
