/*
 * Base for one row's data: subclasses draw it onto a row's content and define equality.
 */
using UnityEngine;
using Chui;

public abstract class DynamicScrollData
{
    public int celIndex;
    public DragListener dragListener;

    public abstract void setOnGameObject(GameObject toSet);

    public abstract bool equals(DynamicScrollData check);
}
