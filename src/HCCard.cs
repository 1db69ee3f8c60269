/*
 * Handles the premium gift card in the gift shop. A tap that is not the end of a drag opens the
 * gift window, either with the player's pending hcGift or with a card view of the premium gift for
 * the player's level. Both paths pass Callback, which grants the gift on the server, updates
 * player data, closes the gift window and switches the card between its open label and its price
 * label.
 */
using UnityEngine;
using System;

public class HcCard : MonoBehaviour {
    public Chui.DragListener dragListener;
    public PetTextContent label;
    public PetTextContent openLabel;

    // Use this for initialization
    void Start () {
        UpdateCard();

        Chui.EventHandler<Chui.TouchInfo>.EventHandlerDelegate callback = (Chui.TouchInfo ti) =>
        {
            if (!dragListener.IsDragStarted)
            {
                if (@_.player.playerData.hcGift != null)
                {
                    GameObject myGiftWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.giftWindow);
                    myGiftWindow.GetComponent<GiftWindow>().Init(@_.player.playerData.hcGift, Callback);
                }
                else
                {
                    GameObject myGiftWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.giftWindow);
                    myGiftWindow.GetComponent<GiftWindow>().InitWithCardView(Callback, @_.gameModel.gifts.GetPremiumGift(@_.player.Level));
                }
            }

            return true;
        };

        Chui.Util.GetEventHandlers(gameObject).onClicked.Set(callback);

        label.text = @_.gameModel.settings.gold_gift_package.getStringPrice();
    }

    void Callback()
    {
        @_.endpoints.GrantHcGift(playerData =>
        {
            @_.UpdatePlayerData(playerData, false);

            GameObject openedWindow = @_.windowManager.GetOpenedWindow(@_.WindowsCatalogue.giftWindow);
            openedWindow.GetComponent<GiftWindow>().OnClose();

            UpdateCard();
        });
    }

    void OpenGiftWindow()
    {
    }

    /// <summary>
    /// The open label shows while a premium gift is pending and the price label otherwise; this
    /// runs in Start and after each grant.
    /// </summary>
    void UpdateCard()
    {
        if(@_.player.playerData.hcGift != null)
        {
            openLabel.gameObject.SetActive(true);
            label.gameObject.SetActive(false);
        } else
        {
            openLabel.gameObject.SetActive(false);
            label.gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update () {

    }
}
