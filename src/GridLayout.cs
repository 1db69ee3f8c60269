/*
 * Lays out same-sized GameObjects as a centred grid inside widget, with the column count taken
 * from parentWidget's width. SetUpArray stores the items, the cell size and a position callback,
 * and then calls Iinitialize. Iinitialize works out the column and row counts, resizes widget, and
 * places each item through the callback.
 */
using System;
using UnityEngine;
using Chui;



public class GridLayout : MonoBehaviour
{
	public float xOffset  = 0.1f;
	public float yOffset  = 0.1f;
	private float xMargin = 0.9f;

	public Vector2 size;
	public Vector2 sizeOfParent;
	public Vector2 sizeOfCell;
	public AnchoredWidget widget;
	public AnchoredWidget parentWidget;


	public int numOfRows;
	public int numOfColumns;

	private GameObject[] items;
	private Action<GameObject, Vector3> positionSetter;
	private Vector2 cellAnchor;

	public void SetUpArray(GameObject[] itemsArray, Func<GameObject, Vector2> getSize, Action<GameObject, Vector3> setPosition, Vector2 itemAnchor, float xOff)
	{
		// An empty array leaves all of the layout state as it was.
		if(itemsArray.Length > 0)
		{
			sizeOfParent	 = new Vector3(parentWidget.Width * xMargin, parentWidget.Height);
			sizeOfCell	  	 = getSize(itemsArray[0]);
			positionSetter   = setPosition;
			cellAnchor 		 = itemAnchor;
			xOffset			 = xOff;
			items			 = itemsArray;

			Iinitialize();
		}
	}

	public void Iinitialize()
	{
		// The 0.9 margin is applied here a second time. Example: a parent width of 1000 gives
		// sizeOfParent.x 900, and 900*0.9/300 = 2.7 rounds up to 3 columns; 7 items then need
		// ceil(7/3) = 3 rows, so the widget is 903 by 900.
		numOfColumns = Mathf.CeilToInt((sizeOfParent.x * xMargin) / sizeOfCell.x);
		numOfRows    = Mathf.CeilToInt((float)items.Length / numOfColumns);

		widget.Width  = numOfColumns * sizeOfCell.x + numOfColumns;
		widget.Height = numOfRows    * sizeOfCell.y;
		size          = new Vector3(widget.Width, widget.Height);

		SetItemsPosition ();
	}
	
	public void SetItemsPosition()
	{
		for(int i = 0; i < items.Length; i++)
		{
			items[i].transform.parent = transform;
			positionSetter(items[i], new Vector3(GetXPosition(i), GetYPosition(i), -20));
		}
	}

	float GetXPosition(int itemIndex)
	{
		return itemIndex % numOfColumns * sizeOfCell.x - size.x * 0.5f + cellAnchor.x * sizeOfCell.x + (xOffset);
	}
	
	float GetYPosition(int itemIndex)
	{
		// Rows run downward: row 0 sits one cell below size.y/2, and is then raised by the anchor
		// and yOffset.
		return -(itemIndex / numOfColumns + 1) * sizeOfCell.y + size.y * 0.5f + cellAnchor.y * sizeOfCell.y + (yOffset);
	}
}
