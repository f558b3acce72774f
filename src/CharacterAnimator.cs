/*
 * Mirrors a character's state into the child Animator's integer "action" parameter each frame: 2
 * when dead, 1 while movement velocity is non-zero, otherwise 0.
 */
using UnityEngine;

public class CharacterAnimator : MonoBehaviour {
    protected CharacterMoveComponent MovementComponent;
    protected ACharacter BodyOwner;
    protected Animator BodyAnimator;

    /// <summary>
    /// Starting at -1, which no state uses, forces the first frame to write the parameter.
    /// </summary>
    private int prevAction = -1;

    public void Awake() {
        MovementComponent = GetComponent<CharacterMoveComponent>();
        BodyOwner = GetComponent<ACharacter>();
        BodyAnimator = GetComponentInChildren<Animator>();
    }

    void Update() {
        int Action = 0;

        if( !BodyOwner.IsAlive ) {
            Action = 2;
        } else if( MovementComponent.Velocity.sqrMagnitude > 0 ) {
            Action = 1;
        } else {
            Action = 0;
        }

        if( prevAction != Action ) {
            prevAction = Action;
            BodyAnimator.SetInteger("action", Action);
        }
    }
}
