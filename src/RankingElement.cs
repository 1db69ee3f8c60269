using UnityEngine;

/// <summary>
/// One ranking row. A placeholder row (fake) shows only the dots that mark a gap in the list, or
/// nothing when its balls are off.
/// </summary>
public class RankingElement : MonoBehaviour
{
    public PetTextContent rankText;
    public PetTextContent nameText;
    public PetTextContent scoreText;
    public Avatar avatar;
    public Texture defaultAvatar;
    public GameObject content;
    public GameObject balls;
    public GameObject meHighlight;
    public GameObject friendIcon;

    public void Init(RankingData data)
    {
        // A near-stationary tap on a player's row opens that player's profile, as a friend's row does.
        Chui.Util.GetEventHandlers(gameObject).onClicked.Set(ti =>
        {
            if (ti.DistanceFromStart < .1f && !data.fake)
            {
                _.windowManager.OpenWindow(_.WindowsCatalogue.userProfile).GetComponent<UserProfile>().Init(data.id, string.Empty, CommentScrollElement.Type.ProfileLike);
                _.windowManager.RepositionBlende();
            }
            return true;
        });
        content.SetActive(!data.fake);
        balls.SetActive(data.fake && data.ballsVisible);
        meHighlight.SetActive(!data.fake && data.isItMe);
        friendIcon.SetActive(!data.fake && data.isAFriend);
        if (data.fake)
        {
            return;
        }
        rankText.text = data.rankingNumber.ToString();
        nameText.text = string.IsNullOrEmpty(data.name) ? string.Empty : data.name;
        // A missing score is kept as -1 and shown as a dash.
        scoreText.text = data.score < 0 ? "-" : data.score.ToString();
        if (string.IsNullOrEmpty(data.facebookId))
        {
            avatar.SetIcon(defaultAvatar);
        }
        else
        {
            avatar.Init(data.facebookId);
        }
    }
}
