using System;
using UnityEngine;

/// <summary>
/// One friend row in the party selector: name, stars, the coins the party pays, and the button
/// that sends the pet to this friend's party.
/// </summary>
public class PlayerPartyInfo : MonoBehaviour
{
    public PetTextContent nameText;
    public PetTextContent starsText;
    public PetTextContent rewardText;
    public Avatar avatar;
    public Texture defaultAvatar;
    public GameObject selectedBackground;
    public PetButton sendForPartyButton;

    private bool selected;

    public bool Selected
    {
        get { return selected; }
        set
        {
            selected = value;
            selectedBackground.SetActive(value);
        }
    }

    public void Initialize(PartyFriend friend)
    {
        nameText.text = string.IsNullOrEmpty(friend.name) ? string.Empty : friend.name;
        starsText.text = friend.stars;
        rewardText.text = "[icon:coin] " + _.lockit.Get("number", _.language, friend.cashReward);
        if (string.IsNullOrEmpty(friend.facebookId))
        {
            avatar.SetIcon(defaultAvatar);
        }
        else
        {
            avatar.Init(friend.facebookId);
        }
    }

    /// <summary>
    /// Adds action to the send button's handlers.
    /// </summary>
    public void AddButtonAction(Action action)
    {
        sendForPartyButton.OnClicked.Add(ti =>
        {
            action();
            return true;
        });
    }
}
