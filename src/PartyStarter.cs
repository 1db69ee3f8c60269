/*
 * Fetches party friends, through the Facebook token when logged in or the plain endpoint
 * otherwise, keeps at most five, and opens the party selector with them. StartParty shows a
 * Facebook invite popup first to users who are not logged in. A logged-in user with no friends
 * gets an invite popup whose close opens the selector. StartTutorialParty blocks touch until the
 * selector is open.
 */
using Chui;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartyStarter
{
    public List<PartyFriend> playersToShow;

    public void getAndFilterFriends(Action onFinish)
    {
        // Reset to an empty list so the field is not null while the request is pending.
        playersToShow = new List<PartyFriend>();
        Action<PartyFriendsResponse> callback = (response) =>
        {
            playersToShow = response.friends;
            // Trims the response list in place to its first five, e.g. eight friends lose indices
            // 5 to 7.
            if (playersToShow.Count > 5)
            {
                playersToShow.RemoveRange(5, playersToShow.Count - 5);
            }
            onFinish.Invoke();
        };
        if (@_.fb.IsLoggedIn)
        {
            @_.endpoints.GetPartyFriendsFacebook(@_.fb.AccessToken, callback);
        }
        else
        {
            @_.endpoints.GetPartyFriends(callback);
        }
    }

    /// <summary>
    /// When a logged-in user has no friends, onFinish is never called; the invite popup's close
    /// action opens the selector directly instead. Users who are not logged in proceed even with an
    /// empty list.
    /// </summary>
    private void checkNumberOfFriends(Action onFinish)
    {
        if (playersToShow.Count == 0)
        {
            if (@_.fb.IsLoggedIn)
            {
                var invitePopup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.invitePopup).GetComponent<InvitePopup>();
                invitePopup.AddActionOnClose(openWindow, null, null);
            }
            else
            {
                onFinish.Invoke();
            }
        }
        else
        {
            onFinish.Invoke();
        }
    }

    public void StartParty()
    {
        getAndFilterFriends(delegate
        {
            if (@_.fb.IsLoggedIn)
            {
                checkAndOpen();
            }
            else
            {
                // The popup gets checkAndOpen, so the friend count check still happens after it.
                var invitePopup = @_.windowManager.OpenWindow(@_.WindowsCatalogue.fbInviteFriendsPopup).GetComponent<FbInviteFriendsPopup>();
                invitePopup.Init(checkAndOpen);
            }
        });
    }

    public void StartTutorialParty(Action callback)
    {
        // Touch stays blocked until the friend response arrives and the selector is open.
        @_.BlockTouch();
        getAndFilterFriends(delegate
        {
            openWindow();
            @_.EnableTouch();
            callback.Invoke();
        });
    }

    private void openWindow()
    {
        var windowInstance = @_.windowManager.OpenWindow(@_.WindowsCatalogue.playerPartySelector);
        var partySelector = windowInstance.GetComponent<PlayerPartySelector>();
        // The selector gets this same list object, not a copy.
        partySelector.playersToShow = playersToShow;
        partySelector.InflateWithFriends();
    }

    private void checkAndOpen()
    {
        checkNumberOfFriends(delegate
        {
            openWindow();
        });
    }
}
