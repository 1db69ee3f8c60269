/*
 * Builds a player's profile screen. Init reports the click and shows the GPS section only for an
 * authenticated local user. It sizes the scroll container to the heights of the active sections,
 * sets the photo titles and requests profile information. The reply is stored in the static
 * profileData and passed to the header, the items, the ranking and both photo sections, and it can
 * then open a given photo.
 */
using Chui;
using System;
using UnityEngine;

public class UserProfile : MonoBehaviour
{
    /// <summary>
    /// Static, so it holds the latest reply for any UserProfile and stays set after the window
    /// closes.
    /// </summary>
    public static ProfileInformationResponse profileData;

    public ProfileHeader profileHeader;
    public GameObject scrollItemsContainer;
    public GameObject bestPhotosElement;
    public GameObject newPhotosElement;
    public GameObject bestItemsElement;
    public GameObject rankingElement;
    public GameObject gpsElement;

    public void Init(int playerId, String creationToOpenAfterInit, CommentScrollElement.Type openingSource = CommentScrollElement.Type.ProfileLike)
    {
        @_.endpoints.SendUserProfileClicked(playerId);
        // Must run before initScroll, because getHightOfEle counts only active sections.
        CheckElementsToDeactivate();
        profileHeader.Init(this, playerId);
        initScroll();

        bestPhotosElement.GetComponent<Chui.Injector>().GetInstanceComponent<BestPhotoElement>().title.text = @_.lockit.Get("user_profile_best_photos", @_.language);
        newPhotosElement.GetComponent<Chui.Injector>().GetInstanceComponent<BestPhotoElement>().title.text = @_.lockit.Get("user_profile_new_photos", @_.language);

        @_.endpoints.GetProfileInformations(playerId, (cb) =>
        {
            profileData = cb;
            profileHeader.InitializeValues(cb);
            bestItemsElement.GetComponent<Chui.Injector>().GetInstanceComponent<BestItemsElement>().Init(cb);
            rankingElement.GetComponent<Chui.Injector>().GetInstanceComponent<RankingRankElement>().Init(cb);

            BestPhotoElement bestPhotos = bestPhotosElement.GetComponent<Chui.Injector>().GetInstanceComponent<BestPhotoElement>();
            bestPhotos.Init(cb, true);
            newPhotosElement.GetComponent<Chui.Injector>().GetInstanceComponent<BestPhotoElement>().Init(cb, false);

            // Only an id longer than seven characters opens a photo. It is looked up among the
            // best photos, which Init(cb, true) has just filled. A ProfileMessage source also
            // switches the opened window's page.
            if (creationToOpenAfterInit.Length > 7)
            {
                PhotoWindow openedWindow = bestPhotos.findPhotoWithId(creationToOpenAfterInit).openNewPhotoWindow();
                if (openingSource == CommentScrollElement.Type.ProfileMessage)
                {
                    openedWindow.ChangePage();
                }
            }
        });
    }

    private void CheckElementsToDeactivate()
    {
        gpsElement.SetActive(Social.localUser.authenticated);
    }

    private void initScroll()
    {
        setScrollSize();
        initScrollElements();
    }

    private void setScrollSize()
    {
        // Example: sections of heights 300, 300, 200 and 200 with GPS inactive give 1000.
        scrollItemsContainer.GetComponent<AnchoredWidget>().Height = getHightOfEle(bestPhotosElement) + getHightOfEle(newPhotosElement) + getHightOfEle(bestItemsElement) + getHightOfEle(rankingElement) + getHightOfEle(gpsElement);
    }

    private void initScrollElements()
    {
    }

    private float getHightOfEle(GameObject obj)
    {
        if (obj.activeSelf)
        {
            return obj.GetComponent<AnchoredWidget>().Height;
        }
        return 0;
    }
}
