/*
 * Moves the footer's bottom or top edge by setting the offset of the matching anchor.
 */
using UnityEngine;

public class BackgroundKindaDynamic : MonoBehaviour
{
    public Chui.AnchoredWidget header;
    public Chui.AnchoredWidget footer;

    public void SetBottomBottom(float value)
    {
        footer.bottomAnchor.offset = value;
    }

    public void SetBottomTop(float value)
    {
        footer.topAnchor.offset = value;
    }
}
