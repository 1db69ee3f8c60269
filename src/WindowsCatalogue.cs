/*
 * Inspector-configured table of UI window prefabs. Each field holds a Window whose path is set in
 * the inspector. Its prefab is loaded from Resources on first access and then reused.
 */
using UnityEngine;

public class WindowsCatalogue : MonoBehaviour
{
    /// <summary>
    /// Serializable so the path is shown and saved in the inspector. The private _prefab cache is
    /// not serialized and starts empty each session.
    /// </summary>
    [System.Serializable]
    public class Window
    {
        /// <summary>
        /// Path relative to a Resources folder, without file extension, as Resources.Load expects.
        /// </summary>
        public string path;

        private GameObject _prefab;

        public GameObject Prefab
        {
            get
            {
                // If the load returns null because of a bad path or a non-GameObject asset, the
                // cache stays null and the next access retries. Unity's null check also treats a
                // destroyed object as null, which triggers a reload.
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>(path);
                }

                return _prefab;
            }
        }
    }

    /// <summary>
    /// One entry per window, and other code picks a window by field, since there is no lookup by
    /// string here.
    /// </summary>
    public Window loginWindow;
    public Window modalPopup;
    public Window miniGameWindow;
    public Window choosePetWindow;
    public Window addEnergyWindow;
    public Window softCurrencyShopWindow;
    public Window chooseClothesWindow;
    public Window fbConnectPopup;
    public Window welcomeWindow;
    public Window fbModalPopup;
    public Window settingsPopup;
    public Window modal2Popup;
    public Window notificationsWindow;
    public Window upgradeShopWindow;
    public Window addSCWindow;
    public Window shareItemLottery;
    public Window shareItemChooser;
    public Window infoPopup;
    public Window tryAgainPopup;
    public Window chooseNamePopup;
    public Window invitePopup;
    public Window allPlayersPopup;
    public Window visitFriendWindow;
    public Window friendsPopup;
    public Window fbConnectSuccess;
    public Window unlockNewPetPopup;
    public Window petChooserWindow;
    public Window beautyContestWindow;
    public Window joinBeautyContestWindow;
    public Window playerPartySelector;
    public Window partyWindow;
    public Window modalPopupText;
    public Window blende;
    public Window cheatMenu;
    public Window tutorialWindow;
    public Window tutorialWindow2;
    public Window languageWindow;
    public Window RewardModalPopup;
    public Window newBeautyContestWindow;
    public Window beautyContestSuccess;
    public Window beautyContestTutorial;
    public Window petViewWindow;
    public Window inviteOtherWaysPopup;
    public Window multiFriendSelector;
    public Window fbInviteFriendsPopup;
    public Window rateUsPopup;
    public Window commentPopup;
    public Window rankingMenu;
    public Window levelUpPopup;
    public Window closetWindow;
    public Window giftShop;
    public Window giftWindow;
    public Window assetBundlePopup;
    public Window userProfile;
    public Window assetBundleSmall;
    public Window friendsList;
    public Window photoDetails;
    public Window commentInput;
    public Window cardShopWindow;
    public Window MusicParty;
    public Window likersList;

}
