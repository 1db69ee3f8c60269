using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial overlay: a dark blende with chosen widgets brought in front of it, and pointing hands
/// placed on targets. The catalogue window `blende` carries one; some windows carry their own for
/// the hands only.
/// </summary>
public class TutorialGui : MonoBehaviour
{
    /// <summary>The dark full-screen layer; widgets in front of it stay lit.</summary>
    public GameObject background;
    public GameObject handRightPoint;
    public GameObject handLeftPoint;
    public GameObject handTopRight;
    public GameObject handTap;
    public GameObject spinHand;

    class Highlighted
    {
        public Transform widget;
        public Vector3 localPosition;
    }

    private List<Highlighted> highlighted = new List<Highlighted>();
    // Each shown hand and the object it points at, so RefreshHand can place it again.
    private Dictionary<GameObject, GameObject> handTargets = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Puts the widgets and hands back. The blende window closes itself; on any other window only
    /// the dark layer is turned off.
    /// </summary>
    public void Hide()
    {
        RestoreWidgets();
        HideHands();
        if (background != null)
        {
            background.SetActive(false);
        }
        if (_.windowManager.GetOpenedWindow(_.WindowsCatalogue.blende) == gameObject)
        {
            _.windowManager.CloseWindow(gameObject);
        }
    }

    /// <summary>
    /// Brings the target one unit in front of the dark layer; its first position is kept for
    /// RestoreWidgets.
    /// </summary>
    public void Highlight(GameObject target)
    {
        if (background != null)
        {
            background.SetActive(true);
        }
        if (target == null)
        {
            return;
        }
        Transform t = target.transform;
        if (!highlighted.Exists(h => h.widget == t))
        {
            highlighted.Add(new Highlighted { widget = t, localPosition = t.localPosition });
        }
        float front = (background != null ? background.transform : transform).position.z - 1f;
        t.position = t.position.getWithZ(front);
    }

    /// <summary>
    /// The pet is no widget, so it cannot come in front of the dark layer; the layer goes off
    /// instead and leaves the pet in view.
    /// </summary>
    public void HighlightPet()
    {
        if (background != null)
        {
            background.SetActive(false);
        }
    }

    /// <summary>
    /// Highlighted widgets go back to where they were, last first. Destroyed ones are skipped.
    /// </summary>
    public void RestoreWidgets()
    {
        for (int i = highlighted.Count - 1; i >= 0; i--)
        {
            if (highlighted[i].widget != null)
            {
                highlighted[i].widget.localPosition = highlighted[i].localPosition;
            }
        }
        highlighted.Clear();
    }

    /// <summary>
    /// Hides every hand, the spin hand included.
    /// </summary>
    public void HideHands()
    {
        foreach (GameObject hand in new GameObject[] { handRightPoint, handLeftPoint, handTopRight, handTap, spinHand })
        {
            if (hand != null)
            {
                hand.SetActive(false);
            }
        }
        handTargets.Clear();
    }

    /// <summary>
    /// Places every shown hand on its target again, as the target may have moved since.
    /// </summary>
    public void RefreshHand()
    {
        foreach (KeyValuePair<GameObject, GameObject> pair in handTargets)
        {
            if (pair.Key != null && pair.Value != null)
            {
                PlaceHand(pair.Key, pair.Value);
            }
        }
    }

    public void ShowHandRightPoint(GameObject target)
    {
        ShowHand(handRightPoint, target);
    }

    public void ShowHandLeftPoint(GameObject target)
    {
        ShowHand(handLeftPoint, target);
    }

    public void ShowHandTopRight(GameObject target)
    {
        ShowHand(handTopRight, target);
    }

    public void ShowHandTap(GameObject target)
    {
        ShowHand(handTap, target);
    }

    public void ShowSpinHand(GameObject target)
    {
        ShowHand(spinHand, target);
    }

    public void HideSpinHand()
    {
        if (spinHand != null)
        {
            spinHand.SetActive(false);
            handTargets.Remove(spinHand);
        }
    }

    private void ShowHand(GameObject hand, GameObject target)
    {
        if (hand == null || target == null)
        {
            return;
        }
        handTargets[hand] = target;
        PlaceHand(hand, target);
        hand.SetActive(true);
    }

    /// <summary>
    /// The hand goes to the target's position, one unit in front of it.
    /// </summary>
    private static void PlaceHand(GameObject hand, GameObject target)
    {
        Vector3 p = target.transform.position;
        hand.transform.position = p.getWithZ(p.z - 1f);
    }

    /// <summary>
    /// A blende closed by the window manager leaves no widget out of place.
    /// </summary>
    void OnDestroy()
    {
        RestoreWidgets();
    }
}
