using UnityEngine;

/// <summary>
/// Animator state hooks that pass the gift box eject timing to the open gift window, and do nothing
/// when no gift window is open.
/// </summary>
public class GiftBoxBehaviour : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject giftWindow = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.giftWindow);

        if (giftWindow == null || giftWindow.gameObject == null)
        {
            return;
        }

        GiftWindow myGiftWindow = giftWindow.gameObject.GetComponent<GiftWindow>();

        myGiftWindow.OnEjectStart();

        // animiacia vysuvania krabice z blednej do plnej farby.
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject giftWindow = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.giftWindow);

        if (giftWindow == null || giftWindow.gameObject == null)
        {
            return;
        }

        GiftWindow myGiftWindow = giftWindow.gameObject.GetComponent<GiftWindow>();

        // Exiting the state means the box may now be ejected.
        myGiftWindow.OnReadyToEject();
        // animiacia vysuvania krabice z blednej do plnej farby.
    }
}
