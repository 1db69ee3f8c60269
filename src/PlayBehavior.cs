/*
 * On leaving the animator state, fires ButtflyTrg on the same animator.
 */
using UnityEngine;

public class PlayBehavior : StateMachineBehaviour {

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetTrigger("ButtflyTrg");
	}
}
