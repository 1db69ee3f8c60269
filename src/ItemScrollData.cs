/*
 * Carries one closet entry, which is an item id or a pet name, with its category and selection
 * state, and binds it to a scroll element through ItemScrollElement.Init.
 */
using UnityEngine;

public class ItemScrollData : DynamicScrollData
{
    public Color mainColor;
    public int shareItemId;
    public string petName = string.Empty;
    public Closet.ClosetCategories category;
    public bool selected = false;
    public bool iconActive = true;

    public ItemScrollData(Closet.ClosetCategories category, int itemId, string petName = "", bool iconActive = true)
    {
        mainColor = Random.ColorHSV();
        this.shareItemId = itemId;
        this.petName = petName;
        this.category = category;
        this.iconActive = iconActive;
    }

    public override void setOnGameObject(GameObject toSet)
    {
        toSet.GetComponent<ItemScrollElement>().Init(this);
    }

    public override bool equals(DynamicScrollData check)
    {
        // Two entries match when both pet name and item id match; the cast assumes check is an
        // ItemScrollData.
        return ((ItemScrollData)check).petName.Equals(petName) && ((ItemScrollData)check).shareItemId == shareItemId;
    }
}
