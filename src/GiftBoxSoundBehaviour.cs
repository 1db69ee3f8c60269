/*
 * Plays one sound when an animator state named Open or Eject is entered; entering any other state
 * plays nothing.
 */
using UnityEngine;

public class GiftBoxSoundBehaviour : StateMachineBehaviour
{
    /// <inherited />
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("Open"))
        {
            @_.audioManager.playAudio("gift_open_mono");
        }
        else if (stateInfo.IsName("Eject"))
        {
            @_.audioManager.playAudio("gift_show_item_mono");
        }
    }
}
