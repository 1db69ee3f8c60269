/*
 * Turns a horizontal drag on this object into a one-pack step of the attached SlotItemManager, and
 * passes item setup through to it. Only drag end acts: it compares horizontal travel with a
 * threshold and asks the manager whether a pack exists that way.
 */
using UnityEngine;
using Chui;

[RequireComponent(typeof(DragListener))]
public class DynamicSlots : MonoBehaviour
{
	private DragListener dragListener;
	public float bordersMargins;
	public SlotItemManager itemManager;
	/// <summary>
	/// Minimum horizontal travel for a drag to count as a swipe; travel of exactly 2.2 either way
	/// is ignored.
	/// </summary>
	private float sensivityOfDrag = 2.2f;

	void Start ()
	{
		dragListener = Chui.Util.GetDragListener (gameObject);
		dragListener.onDragStarted.Add (OnDragStarted);
		dragListener.onDragMoved.Add (OnDragMoved);
		dragListener.onDragEnded.Add (OnDragEnded);
		dragListener.dragThreshold = 0f;
	}

	private bool OnTouchBegan (TouchInfo ti)
	{
		return false;
	}
	
	private bool OnDragStarted (DragListener dl)
	{
		return true;
	}

	private bool OnDragMoved (DragListener dl)
	{

		return true;
	}

	private bool OnDragEnded (DragListener dl)
	{
		// A drag to the left (negative x, e.g. -3) brings in the pack from the right, so it checks
		// CanGoRight but moves Dir.LEFT.
		float diffOnX = (dl.touchInfo.position - dl.touchInfo.startPosition).x;
		if (diffOnX > sensivityOfDrag || diffOnX < -sensivityOfDrag) {
			if (diffOnX < 0 && CanGoRight()) {
				goToNextPair (Dir.LEFT);
			} else if (diffOnX > 0 && CanGoLeft()) {
				goToNextPair (Dir.RIGHT);
			}
		}
		return false;
	}

	public void InitializeWithItems (DynamicScrollData[] itemsToCreate, float sizeOfItem, System.Action onMovementFinish)
	{
		itemManager.onMovementFinish = onMovementFinish;
		CreateItems (itemsToCreate, sizeOfItem);
	}

	private void CreateItems (DynamicScrollData[] itemsToCreate, float sizeOfItem)
	{
		itemManager.InflateWithItems (itemsToCreate, sizeOfItem);
	}

	public enum Dir
	{
		LEFT,
		RIGHT}

	;

	public void goToNextPair (Dir direction)
	{
		if (direction == Dir.LEFT) {
			itemManager.MovePackLeft ();
		} else {
			itemManager.MovePackRight ();
		}
	}

	public bool CanGoRight ()
	{
		// With no manager assigned, both checks report true.
		if (itemManager == null) {
			return true;
		}
		return itemManager.CanGoRight ();
	}

	public bool CanGoLeft ()
	{
		if (itemManager == null) {
			return true;
		}
		return itemManager.CanGoLeft ();
	}
}
