/*
 * On leaving its animator state, notifies the open gift window that the box has fallen; does
 * nothing when no gift window is open.
 */
using UnityEngine;

public class GiftBoxFallen : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject giftWindow = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.giftWindow);

        if (giftWindow == null || giftWindow.gameObject == null)
        {
            return;
        }

        GiftWindow myGiftWindow = giftWindow.gameObject.GetComponent<GiftWindow>();

        myGiftWindow.OnGiftFallen();
    }
}
