/*
 * On leaving an animator state, sets the Sleeping parameter to true.
 */
using UnityEngine;

public class ButtflyBehavior : StateMachineBehaviour {

public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo,
int layerIndex)
{
    animator.SetBool("Sleeping", true);
}

}
