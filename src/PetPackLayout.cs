using System.Collections.Generic;
using UnityEngine;
using Chui;

/// <summary>
/// Stacks its items top to bottom, each below the previous by its widget height plus spacing
/// (the comment rows under a photo). Items can be added or inserted without revalidating, then
/// laid out once with Revalidate.
/// </summary>
public class PetPackLayout : MonoBehaviour
{
	public List<GameObject> itemsToPack = new List<GameObject>();
	public float spacing;

	public void AddItemToLayout(GameObject item, bool revalidate)
	{
		itemsToPack.Add(item);
		if (revalidate)
			Revalidate();
	}

	public void InsertItemToLayout(GameObject item, int index, bool revalidate)
	{
		itemsToPack.Insert(Mathf.Clamp(index, 0, itemsToPack.Count), item);
		if (revalidate)
			Revalidate();
	}

	/// <summary>
	/// The first item's top sits at this widget's top edge; inactive or destroyed items take no
	/// room.
	/// </summary>
	public void Revalidate()
	{
		itemsToPack.RemoveAll(item => item == null);
		Widget own = GetComponent<Widget>();
		float y = own != null ? own.Height * 0.5f : 0f;
		foreach (GameObject item in itemsToPack)
		{
			if (!item.activeSelf)
				continue;
			Widget widget = item.GetComponent<Widget>();
			if (widget == null)
				continue;
			Vector3 position = widget.GetLocalPosition();
			position.y = y - widget.Height * 0.5f;
			widget.SetLocalPosition(position);
			widget.Revalidate();
			y -= widget.Height + spacing;
		}
	}

	/// <summary>
	/// Height of the stacked items with the spacing between them.
	/// </summary>
	public float getTotalHeight()
	{
		float total = 0f;
		int count = 0;
		foreach (GameObject item in itemsToPack)
		{
			if (item == null || !item.activeSelf)
				continue;
			Widget widget = item.GetComponent<Widget>();
			if (widget == null)
				continue;
			total += widget.Height;
			count++;
		}
		return count > 1 ? total + spacing * (count - 1) : total;
	}
}
