/*
 * Animator state behaviour that, on entering a state named Start, EndLongBack, EndLong, EndStop or
 * EndSpin, passes the matching key to _.audioManager.playAudio. Other states pass nothing.
 */
using UnityEngine;

public class WheelSoundBehavior : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The branches are exclusive, so at most one key is passed per state entry.
        if (stateInfo.IsName("Start"))
        {
            _.audioManager.playAudio("kolo_start");
        }
        else if (stateInfo.IsName("EndLongBack"))
        {
            _.audioManager.playAudio("kolo_end4");
        }
        else if (stateInfo.IsName("EndLong"))
        {
            _.audioManager.playAudio("kolo_end3");
        }
        else if (stateInfo.IsName("EndStop"))
        {
            _.audioManager.playAudio("kolo_end2");
        }
        else if (stateInfo.IsName("EndSpin"))
        {
            _.audioManager.playAudio("kolo_end1");
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
