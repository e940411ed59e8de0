/*
 * Animator state behaviour that runs its state at the speed given to SetStateSpeed, default 1, and
 * resets animator speed to 1 on exit.
 */
using UnityEngine;

public class FlyGeneratorJiggleBehavior : StateMachineBehaviour
{
    private float speed = 1f;

    public void SetStateSpeed(float speed)
    {
        this.speed = speed;
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = speed;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = 1f;
    }
}
