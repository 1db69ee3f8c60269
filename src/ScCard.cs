/*
 * Works like the premium card, but with the soft-currency gift. The price shown is the level's
 * gift price followed by the coin icon. A tap outside a drag opens the gift window with the
 * pending scGift or with a card view of the level's gift. Callback grants it through GrantScGift,
 * updates player data, closes the gift window and refreshes which label is visible.
 */
using UnityEngine;
using System;

public class ScCard : MonoBehaviour {
    public Chui.DragListener dragListener;
    public PetTextContent label;
    public PetTextContent openLabel;
    public PetTextContent price;

    // Use this for initialization
    void Start () {
        UpdateCard();

        // The price is formatted through the "number" lockit entry, and " [icon:coin]" is appended
        // after a space.
        price.text = @_.lockit.Get("number",@_.language, @_.gameModel.gifts.GetScGift(@_.player.Level).price) + " " + "[icon:coin]";

        Chui.EventHandler<Chui.TouchInfo>.EventHandlerDelegate callback = (Chui.TouchInfo ti) =>
        {
            if (!dragListener.IsDragStarted)
            {
                if (@_.player.playerData.scGift != null)
                {
                    GameObject myGiftWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.giftWindow);
                    myGiftWindow.GetComponent<GiftWindow>().Init(@_.player.playerData.scGift, Callback);
                }
                else
                {
                    GameObject myGiftWindow = @_.windowManager.OpenWindow(@_.WindowsCatalogue.giftWindow);
                    myGiftWindow.GetComponent<GiftWindow>().InitWithCardView(Callback, @_.gameModel.gifts.GetScGift(@_.player.Level));
                }
            }

            return true;
        };

        Chui.Util.GetEventHandlers(gameObject).onClicked.Set(callback);
    }

    void Callback()
    {
        @_.endpoints.GrantScGift(playerData =>
        {
            this.gameObject.SetActive(true);
            // BUGFIX for Animator component set inactive within the Window containing ScCard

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
    /// Shows openLabel while an scGift is pending and the purchase label otherwise; this is called
    /// from Start and after each grant response.
    /// </summary>
    void UpdateCard()
    {
        if (@_.player.playerData.scGift != null)
        {
            openLabel.gameObject.SetActive(true);
            label.gameObject.SetActive(false);
        }
        else
        {
            openLabel.gameObject.SetActive(false);
            label.gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update () {

    }
}
