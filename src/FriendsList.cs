/*
 * A window that fetches the friends list and shows it in a dynamic scroll, sorted by paws. Each
 * created item gets the scroll's drag listener so taps and drags can be told apart. Closing
 * reopens the user profile when openedBy equals the current player's id. The invite button chooses
 * a window depending on Facebook login state and a PlayerPrefs counter.
 */
using System;
using Chui;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FriendsList : MonoBehaviour {
    public PetButton closeButton;
    public PetButton inviteFriends;
    public DynamicScroll masterScroll;
    private int openedBy;

    public void Init(int openedBy) {
        // Set before the scroll is filled so every item created from the response gets its
        // actions.
        masterScroll.manager.afterCreate = InitializeItemActions;

        _.endpoints.GetFriends( (FriendsResponse cb) => {
            // The scroll is filled only when the friends response arrives, after Init has
            // returned.
            masterScroll.Init(processFriendsResponse(cb.friends), 270);
        } );
        setButtons();
        this.openedBy = openedBy;
    }

    private void setButtons() {
        closeButton.OnClicked.Set(ti => {
            CloseMe();
            return true;
        });
        inviteFriends.OnClicked.Set(d => {
            CloseMe();
            OpenInviter();
            return true;
        });

    }
    private void InitializeItemActions(DynamicItem item) {
        FriendListElement element = item.GetComponentInChildren<FriendListElement>(true);
        
        // Rows need the scroll's listener to ignore taps that were really drags.
        element.dragListener = masterScroll.dragListener;
       
        element.SetOnClickAction(() => {
        });

    }
    private void CloseMe() {
        _.windowManager.CloseWindow(this.gameObject);
        // Reopens the profile only when openedBy matches the current player's id.
        if (openedBy == _.player.id) {
            this.OpenUserProfile();
        }
    }
    private void OpenUserProfile() {
      
        var profile = _.windowManager.OpenWindow(_.WindowsCatalogue.userProfile).GetComponent<UserProfile>();
        profile.Init(openedBy, string.Empty, CommentScrollElement.Type.ProfileLike);
    }
    FriendListElement.Data[] processFriendsResponse(List<Friend> friends) {
        var friendsData = new List<FriendListElement.Data>();
        foreach (var friend in friends) {
            friendsData.Add(new FriendListElement.Data(friend));
        }
        // Sorts descending by paws; for example, counts 12 and 30 give 30 first.
        friendsData.Sort((bob, alice) => {
            return alice.pawsCount - bob.pawsCount;
        });
        return friendsData.ToArray();
    }

    void OpenInviter() {
        if (!_.fb.IsLoggedIn) {
            // Not logged in, the Facebook invite popup is shown while the stored counter is below
            // 5. For example, a counter of 4 shows it and stores 5; after that, the other-ways
            // window opens instead.
            int timePopupShown = PlayerPrefs.GetInt("facebookPopupShownCounter",0);
            if (PlayerPrefs.GetInt("facebookPopupShownCounter", 0) < 5) {
                _.windowManager.OpenWindow(_.WindowsCatalogue.fbInviteFriendsPopup).GetComponent<FbInviteFriendsPopup>().Init(null);
                PlayerPrefs.SetInt("facebookPopupShownCounter", ++timePopupShown);
            } else {
                _.windowManager.OpenWindow(_.WindowsCatalogue.inviteOtherWaysPopup);
            }
        } else {
            // Logged-in users go straight to the multi-friend selector.
            _.windowManager.OpenWindow(_.WindowsCatalogue.multiFriendSelector).GetComponent<MultiFriendSelector>().Init();
        }
    }
}
