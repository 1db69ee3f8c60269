/*
 * One pooled row: it stores the data index and data it shows, owns a content child that can be
 * hidden without disabling the row, and reads its bounds and position from its own collider and
 * widget.
 */
using UnityEngine;
using Chui;

public class DynamicItem : MonoBehaviour
{
    public int index;
    public DynamicScrollData currentData;
    public GameObject content;
    public DragListener dragListener;

    public void SetContentActive(bool enabled)
    {
        content.SetActive(enabled);
    }

    public Bounds bounds
    {
        get
        {
            // World-space bounds of the row's BoxCollider, used by the manager's visibility check.
            return GetComponent<BoxCollider>().bounds;
        }
    }

    public bool contentActive
    {
        get
        {
            return content.activeSelf;
        }
    }

    public float getLocalY()
    {
        return GetComponent<AnchoredWidget>().GetLocalPosition().y;
    }

    public float getLocalX()
    {
        return GetComponent<AnchoredWidget>().GetLocalPosition().x;
    }

    public void SetContent(GameObject content)
    {
        this.content = content;
        // Content is reparented under the row at unit scale and centred on it.
        this.content.transform.parent = gameObject.transform;
        this.content.transform.localScale = Vector3.one;
        this.content.GetComponent<AnchoredWidget>().SetLocalPosition(Vector3.zero);
    }

    public void Revalidate()
    {
        // Reapplies currentData to the content, so CreateItem must have set the data first.
        currentData.setOnGameObject(content);
    }

}
