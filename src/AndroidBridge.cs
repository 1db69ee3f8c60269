using System;
using UnityEngine;

/// <summary>
/// The native side of the game: the invite sent outside Facebook.
/// </summary>
public class AndroidBridge : MonoBehaviour
{
    /// <summary>
    /// Opens a text message holding the store link, for the player to send to a friend.
    /// </summary>
    public void SendInvite() {
        Application.OpenURL("sms:?body=" + Uri.EscapeDataString(_.AppLink));
    }
}
