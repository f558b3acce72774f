/*
 * Coin pickup that registers itself in the game mode's dropped list, removes and destroys itself
 * after TimeOut seconds, and credits score and money when collected.
 */
using UnityEngine;

public class DroppedPickup_Money : DroppedPickup {
	[SerializeField]	private float	TimeOut = 1f;
	[SerializeField]	private float	TimeCollider = 2f;
	private Rigidbody rib;
	
	private float elapsedTime;
	private float elapsedTime2;
	
	//------------------------------------------------
	public override void Awake() {
		base.Awake();
		this.rib = GetComponent<Rigidbody>();
		MonoSingleton<GameManager>.Instance.thisGMode.AllDroppedPickups.Add( this );
	}

	public override void Start() {
		base.Start();
		doWaitActive();
		StopAllCoroutines();
		// Both timers are absolute times; with the defaults the coin is destroyed at 1 s, before
		// the 2 s switch to a kinematic trigger.
		this.elapsedTime = Time.time + TimeOut;
		this.elapsedTime2 = Time.time + TimeCollider;
	}
	
	public void FixedUpdate() {
		if( this.elapsedTime <= Time.time ) {
			DoDestroy();
		}

		if( this.elapsedTime2 <= Time.time ) {
			rib.useGravity = false;
			rib.isKinematic = true;
			BodyCollider.isTrigger = true;
		}
	}
	
	public void SetCollision( bool isEnable ) {
		// Passing true makes the collider a trigger and turns off physics collisions; false
		// restores both.
		rib.detectCollisions = !isEnable;
		BodyCollider.isTrigger = isEnable;
	}
	
	protected void DoDestroy() {
		MonoSingleton<GameManager>.Instance.thisGMode.AllDroppedPickups.Remove( this );
		StopAllCoroutines();
		UnityEngine.Object.DestroyObject( gameObject );
	}
	
	protected override bool doGiveTo( ACharacter thisPawn, int Value ) {
		if( DPType == EDP_TYPE.COINS ) {
			AIController thisAI = thisPawn.Controller as AIController;
			if( null != thisAI ) {
				thisAI.CurrentScore += Value;
				thisAI.CurrentMoneys += Value;
				// Score and money go to any AIController, but only the player gets the update
				// broadcasts.
				if( null != (thisAI as AIPlayer) ) {
					Messenger.Broadcast( MessageTypes.PlayerUpdateScore );
					Messenger.Broadcast( MessageTypes.PlayerUpdateMoney );
				}
			}
			
			// DoDestroy has already removed the coin, so GiveTo is told there is nothing to hide.
			DoDestroy();
			return false;
		}
		
		return base.doGiveTo( thisPawn, Value );
	}
}
