/*
 * Renders one row of the friends scroll. Data copies a Friend, and setOnGameObject calls Init on
 * the row's component. Init shows the name, paws count, avatar and Facebook icon, then picks a
 * ribbon texture and text style depending on whether the friend is a Facebook friend. The tap
 * handler opens the friend's profile and then runs a supplied action.
 */
using System;
using Chui;
using UnityEngine;

public class FriendListElement : MonoBehaviour {
    public PetTextContent pawValueText;
    public PetTextContent nameText;
    public QuadContent ribbonBig;
    public QuadContent ribbonSmall;
    public QuadContent avatarImage;
    public QuadContent facebookIcon;
    public Avatar avatar;
    public Texture defaultAvatar;
    public GameObject back;
    public DragListener dragListener;

    public Texture2D ribbonColorTextureRegular;
    public Texture2D ribbonColorTextureFacebook;

    public OutlineColorsContainer ribbonTextStylesRegular;
    public OutlineColorsContainer ribbonTextStylesFacebook;

    private float touchDuration = 0.0f;
    private Data friendData;
    private bool isFacebook;

    public void SetOnClickAction(System.Action action) {
        Util.GetEventHandlers(gameObject).onClicked.Set(ti => {
            // A touch that moved .1 or more counts as a drag and is ignored; a row not yet given
            // data also ignores taps.
            if (ti.DistanceFromStart < .1f && friendData != null)
            {
                OpenUserProfile();
                if (action != null)
                {
                    action();
                }
            }
           
           
            return true;

        });
    }

    private void OpenUserProfile() {

        var profile = _.windowManager.OpenWindow(_.WindowsCatalogue.userProfile).GetComponent<UserProfile>();
        // The profile opened is the friend's, keyed by playerId.
        profile.Init(this.friendData.playerId, string.Empty, CommentScrollElement.Type.ProfileLike);
        _.windowManager.RepositionBlende();
    }

    public void Init(Data data)
    {
        friendData = data;
        isFacebook = data.realFriend;
        // A null name is shown as empty text.
        nameText.text = string.IsNullOrEmpty(data.name) ? string.Empty : data.name;
        facebookIcon.gameObject.SetActive(isFacebook);

        pawValueText.text = data.pawsCount.ToString();
        // Facebook friends load their avatar by facebookId; others get the default texture.
        if (isFacebook) {
            avatar.Init(data.facebookId);
        } else {
            avatar.SetIcon(this.defaultAvatar);
        }

        SetElementColors(); // just to have a different color for non-facebook friends in the future
    }



    public void SetElementColors()
    {
        Texture2D colorTexture = isFacebook ? ribbonColorTextureFacebook : ribbonColorTextureRegular;
        OutlineColorsContainer ribbonStyle = isFacebook ? ribbonTextStylesFacebook : ribbonTextStylesRegular;

        SetTexturesOnRibbon(colorTexture);

        SetStylesOnText(ribbonStyle);

    }

    public void SetTexturesOnRibbon(Texture toChange)
    {

        // Renderer.material gives this renderer its own material instance, so the ramp change
        // stays on this row. Assigning it back keeps the QuadContent pointing at that same
        // instance.
        ribbonBig.GetComponent<Renderer>().material.SetTexture("_GradientRamp", toChange);
        ribbonBig.material = ribbonBig.GetComponent<Renderer>().material;
        ribbonSmall.GetComponent<Renderer>().material.SetTexture("_GradientRamp", toChange);
        ribbonSmall.material = ribbonSmall.GetComponent<Renderer>().material;

    }

    public void SetStylesOnText(OutlineColorsContainer toSet) {
        nameText.colorPrefab = toSet;
        nameText.SetAll();
    }

    /// <summary>
    /// Scroll data for one row, copied field by field from a Friend.
    /// </summary>
    public class Data : DynamicScrollData
    {
        public int playerId;
        public int pawsCount;
        public string name;
        public string facebookId;
        public bool realFriend;

        public Data(Friend friend) {
           
            this.playerId = friend.id;
            // Int32.Parse throws a FormatException when stars is not an integer string.
            this.pawsCount = Int32.Parse(friend.stars);
            this.name = friend.name;
            this.facebookId = friend.facebookId;
            this.realFriend = friend.realFriend;
        }

        /// <summary>
        /// A pooled object without a FriendListElement is left untouched.
        /// </summary>
        public override void setOnGameObject(GameObject toSet)
        {
            FriendListElement element = toSet.GetComponent<FriendListElement>();
            if (element != null) {
                element.Init(this);
            }
        }

        /// <summary>
        /// Two rows are the same item when their playerId matches; other fields are not compared.
        /// </summary>
        public override bool equals(DynamicScrollData check)
        {
            return this.playerId == (check as FriendListElement.Data).playerId;
        }
    }
}
