using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inbox (catalogue slot notificationsWindow), opened while the player has unread messages or
/// coins lost to a sad pet: a row per unread message (who sent it, its topic or type, its reward,
/// and a button that opens its gifts in the gift window) and the lost coins. Closing it tells the
/// server the messages were read; the server gives what they carry and answers with the player's
/// data, which the game takes.
/// </summary>
public class NotificationsWindow : MonoBehaviour
{
    public PetTextContent lostScLabel;
    public PetButton closeButton;
    /// <summary>Row of the first unread message, cloned beside itself for the others: a
    /// PetTextContent text and a PetButton for the gifts among its children.</summary>
    public GameObject messageRow;

    void Start()
    {
        PlayerData data = _.player.playerData;
        List<int> shown = new List<int>();
        foreach (InboxResponse.MessageDescription message in data.inbox)
        {
            if (message.read)
            {
                continue;
            }
            GameObject row = messageRow;
            if (shown.Count > 0)
            {
                row = Instantiate(messageRow);
                row.transform.SetParent(messageRow.transform.parent, false);
            }
            shown.Add(message.id);
            SetRow(row, message);
        }
        messageRow.SetActive(shown.Count > 0);
        lostScLabel.gameObject.SetActive(data.lostScNotification());
        lostScLabel.text = _.lockit.Get("inbox_lost_sc", _.language, data.scBySadnessLost);

        closeButton.OnClicked.Set(ti =>
        {
            closeButton.SetDisabled(true);
            _.endpoints.ReadInbox(shown.ToArray(), res =>
            {
                _.UpdatePlayerData(res.player);
                _.windowManager.CloseWindow(gameObject);
                // The mini-game's menu counts the inbox again: the read messages are gone from it.
                GameObject miniGame = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow);
                if (miniGame != null)
                {
                    miniGame.GetComponent<MiniGameWindow>().SetShopNotificationValue();
                }
            });
            return true;
        });
    }

    private void SetRow(GameObject row, InboxResponse.MessageDescription message)
    {
        string text = string.IsNullOrEmpty(message.topic) ? message.type : _.lockit.Get(message.topic, _.language);
        if (message.from != null)
        {
            text = message.from.name + ": " + text;
        }
        if (message.reward != null && message.reward.sc > 0)
        {
            text += " [icon:coin] " + _.lockit.Get("number", _.language, message.reward.sc);
        }
        if (message.reward != null && message.reward.spins > 0)
        {
            text += " " + _.lockit.Get("inbox_reward_spins", _.language, message.reward.spins);
        }
        row.GetComponentInChildren<PetTextContent>(true).text = text;

        PetButton giftsButton = row.GetComponentInChildren<PetButton>(true);
        giftsButton.gameObject.SetActive(message.gifts != null && message.gifts.Count > 0);
        giftsButton.SetText(_.lockit.Get("open", _.language));
        giftsButton.OnClicked.Set(ti =>
        {
            // The gifts are the server's to give when the messages are read; the window only shows them.
            giftsButton.gameObject.SetActive(false);
            GiftWindow giftWindow = _.windowManager.OpenWindow(_.WindowsCatalogue.giftWindow).GetComponent<GiftWindow>();
            giftWindow.InitWithMultipleGifts(message.gifts, giftWindow.OnClose);
            return true;
        });
    }
}
