/*
 * Each frame picks one integer "action" for the child Animator from the AI controller's state,
 * with priority dead (2), firing (3), moving (1), idle (0), and writes it only when it changes.
 */
using UnityEngine;

public class DogAnimator : MonoBehaviour {
    protected CharacterMoveComponent MovementComponent;
    protected AIController BodyOwner;
    protected Animator BodyAnimator;

    /// <summary>
    /// -1 matches no state, so the first Update always sets the parameter.
    /// </summary>
    private int prevAction = -1;

    public void Awake() {
        MovementComponent = GetComponent<CharacterMoveComponent>();
        BodyOwner = GetComponent<AIController>();
        BodyAnimator = GetComponentInChildren<Animator>();
    }

    void Update() {
        int Action = 0;

        if( !BodyOwner.IsAlive ) {
            Action = 2;
        }else if( BodyOwner.IsFiring ) {
            Action = 3;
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
