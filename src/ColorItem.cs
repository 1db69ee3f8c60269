/*
 * Sample row data holding a color; it logs its color and index as an error and treats entries with
 * equal indices as equal.
 */
using UnityEngine;

public class ColorItem : DynamicScrollData
{
    public ColorItem(int uid, Color color)
    {
        celIndex = uid;
        this.color = color;
    }
    public Color color;


    public override void setOnGameObject(GameObject toSet)
    {
        Debug.LogError(color + " :item " + celIndex);
    }

    public override bool equals(DynamicScrollData check)
    {
        return celIndex == check.celIndex;
    }
}
