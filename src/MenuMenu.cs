using System;
using UnityEngine;

/// <summary>
/// The mini-game's slide-out menu, with the inbox count on it. It starts slid in (hidden).
/// </summary>
public class MenuMenu : MonoBehaviour
{
    public PetTextContent notifications;
    public bool hidden = true;
    /// <summary>Runs once, the next time the menu hides, then is cleared.</summary>
    public Action onHide;

    /// <summary>
    /// Slides the menu out or in through its Animator's Show/Hide triggers.
    /// </summary>
    public void ShowOrHide()
    {
        hidden = !hidden;
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(hidden ? "Hide" : "Show");
        }
        if (hidden && onHide != null)
        {
            Action action = onHide;
            onHide = null;
            action();
        }
    }

    /// <summary>
    /// Shows the number of inbox messages, or nothing when the inbox is empty.
    /// </summary>
    public void RefreshNotifications()
    {
        _.endpoints.GetInboxSize((int size) =>
        {
            notifications.text = size.ToString();
            notifications.gameObject.SetActive(size > 0);
        });
    }
}
