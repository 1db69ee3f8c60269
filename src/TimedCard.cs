/*
 * Keeps the timed gift card in step with playerData.timedGift. While a gift is ready, the
 * Animator's Active flag is on and a tap opens the gift window, whose callback grants the gift and
 * closes it. While none is ready, the click handler is cleared and the label counts down
 * secondsLeft. Update compares hasGift with the last seen value each frame and rebuilds the slot
 * only when it changes.
 */
using UnityEngine;
using System;

public class TimedCard : MonoBehaviour {
    public Chui.DragListener dragListener;
    private bool lastState;
    public PetTextContent timeLabel;

    public void Start()
    {
        // lastState is captured before the first UpdateSlot, so Update reacts only to later
        // changes of hasGift.
        lastState = @_.player.playerData.timedGift.hasGift;
        UpdateSlot();
    }

    void OnEnable()
    {
        UpdateSlot();
    }

    private void UpdateSlot()
    {
        gameObject.GetComponent<Animator>().SetBool("Active", @_.player.playerData.timedGift.hasGift);
        if (@_.player.playerData.timedGift.hasGift)
        {
            Chui.EventHandler<Chui.TouchInfo>.EventHandlerDelegate callback = (Chui.TouchInfo ti) =>
            {
                if (!dragListener.IsDragStarted) {

                    // At the GiftShopOpened tutorial step, the tap advances to GiftOpened and
                    // hides the overlay before the gift window opens.
                    if (!@_.player.TutorialFinished && @_.tutorialStep == MiniGameTutorial.TutorialEnum.GiftShopOpened)
                    {
                        @_.ChangeStep(MiniGameTutorial.TutorialEnum.GiftOpened);
                        GameObject blende = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.blende);
                        blende.GetComponent<TutorialGui>().Hide();
                    }


                    GameObject giftWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.giftWindow);
                    giftWindow.GetComponent<GiftWindow>().Init(@_.player.playerData.timedGift.gift,
                    () =>
                    {
                        @_.endpoints.GrantTimedGift(pd =>
                        {
                            @_.UpdatePlayerData(pd, false);

                            // The giftWindow captured when the window opened is closed directly,
                            // rather than being looked up again.
                            giftWindow.GetComponent<GiftWindow>().OnClose();
                        });
                    });
                }
                return true;
            };

            Chui.Util.GetEventHandlers(gameObject).onClicked.Set(callback);
        }
        else
        {
            Chui.Util.GetEventHandlers(gameObject).onClicked.Clear();
        }
    }

    // update timed gift card
    void Update () {
        if(@_.player.playerData.timedGift.hasGift != lastState)
        {
            lastState = @_.player.playerData.timedGift.hasGift;
            UpdateSlot();
        }

        if(!@_.player.playerData.timedGift.hasGift)
        {
            timeLabel.text = Utilities.SecondsToCuteDate(@_.player.playerData.timedGift.secondsLeft);
        }
    }
}
