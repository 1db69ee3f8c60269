using UnityEngine;

/// <summary>
/// One comment under a photo. The text and time come with Init; the commenter's name and picture
/// come later through SetPlayer.
/// </summary>
public class CommentScrollElement : MonoBehaviour
{
    /// <summary>
    /// What a profile is opened for: a like (the plain profile) or a message (the profile opens
    /// on the photo's comments).
    /// </summary>
    public enum Type
    {
        ProfileLike,
        ProfileMessage
    }

    public PetTextContent nameText;
    public PetTextContent commentText;
    public PetTextContent timeText;
    public Avatar avatar;
    public Texture defaultAvatar;

    /// <summary>
    /// The timestamp is read by Utilities.GetDateTimeFromString; the name stays empty until
    /// SetPlayer. playerId and creationId name the commenter and the photo; the row shows neither.
    /// </summary>
    public void Init(string playerId, string comment, string timestamp, string creationId)
    {
        nameText.text = string.Empty;
        commentText.text = comment ?? string.Empty;
        timeText.text = Utilities.GetDateTimeFromString(timestamp).ToShortDateString();
    }

    public void SetPlayer(Friend player)
    {
        nameText.text = string.IsNullOrEmpty(player.name) ? string.Empty : player.name;
        if (string.IsNullOrEmpty(player.facebookId))
        {
            avatar.SetIcon(defaultAvatar);
        }
        else
        {
            avatar.Init(player.facebookId);
        }
    }
}
