using System;
using UnityEngine;

/// <summary>
/// Comment entry over the photo window. A sent comment goes to the server, which keeps it with the
/// photo, and is added to the open photo window and its profile data.
/// </summary>
public class CommentInput : MonoBehaviour
{
    public PetKeyboardInput input;
    public PetButton sendButton;
    public PetButton closeButton;

    private string creationId;

    /// <summary>
    /// creationId is the photo commented on; an empty comment is not sent.
    /// </summary>
    public void Init(string creationId)
    {
        this.creationId = creationId;
        sendButton.OnClicked.Set(ti =>
        {
            Send();
            return true;
        });
        closeButton.OnClicked.Set(ti =>
        {
            _.windowManager.CloseWindow(this);
            return true;
        });
    }

    private void Send()
    {
        string text = input.Text;
        if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
        {
            return;
        }
        _.endpoints.CommentCreation(creationId, text);
        GameObject photo = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.photoDetails);
        if (photo != null)
        {
            string timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            photo.GetComponent<PhotoWindow>().InformAboutComment(_.player.id.ToString(), text, timestamp);
        }
        _.windowManager.CloseWindow(this);
    }
}
