/*
 * Lays out a horizontal strip of pooled items from an index-to-data map, scales each item by its
 * distance from the centre, and shifts the items as drag movement comes in. InformManagedItems
 * filters a movement through CanIMoveRight or CanIMoveLeft. These pass the movement as is while
 * content still reaches past the edge, and otherwise damp it into a rubber-band offset.
 * ForceMovement then moves every item and calls RemoveItems, which pools or creates items until
 * the slack at both edges is between zero and one item width. Data indices grow leftwards, and
 * managedItems is unordered, so edge items are found by scanning positions. InflateWithItems must
 * run before any movement.
 */
using System;
using System.Collections.Generic;
using Chui;
using UnityEngine;

public class AxisXitemManager : DynamicItemManager {
	/// <summary>
	/// Limit on the accumulated rubber-band offset in either direction once the strip has reached
	/// its data end.
	/// </summary>
	public float allowedOffset = 40f;
	public Vector3 biggerVec = Vector3.one;
	/// <summary>
	/// Scale of an item at the origin and scale of an item divideParam or more units away;
	/// setItemScale blends between them.
	/// </summary>
	public Vector3 smallerVec = new Vector3(0.5f, 0.5f, 0.5f);
	/// <summary>
	/// Distance from the origin at which an item reaches smallerVec.
	/// </summary>
	public float divideParam = 10f;
	/// <summary>
	/// Multiplier applied to the damped movement while the strip is past its data end.
	/// </summary>
	public float moveParam = 10f;
	/// <summary>
	/// Total damped movement since cleanOnStart, reported by endDragMovement. It is reset to zero
	/// whenever free movement is allowed again.
	/// </summary>
	private float specialMovementOffset;


	//PIXELS
	private float distanceToCreateItemAtLeft;
	private float distanceToCreateItemAtRight;

	private bool endless;
	private float slots;
	private int counter;


	/// <summary>
	/// A negative x uses the right-side check and a positive x uses the left-side check; each
	/// returns 0 for the other direction. Unless allowOverMaximum is set, one call moves at most
	/// one item width. For example, with sizeOfItem 100 and free movement, x = -150 becomes
	/// Max(-150, -100) = -100.
	/// </summary>
	public override void InformManagedItems(Vector3 movement, bool allowOverMaximum) {
		if(managedItems.Count <= 0)
			return;
		

		float moveRight = CanIMoveRight(movement.x);
		float moveLeft = CanIMoveLeft(movement.x);
		if (movement.x < 0) {
			movement.x = allowOverMaximum ? moveRight : Mathf.Max(moveRight, -sizeOfItem);
		} else {
			movement.x = allowOverMaximum ? moveLeft : Mathf.Min(moveLeft , sizeOfItem);
		}

		// Items move only when the checked side returned a nonzero movement in its own direction.
		if(moveRight < 0 || moveLeft > 0)
			ForceMovement(movement);

	
	}

	/// <summary>
	/// The first item is centred half an item inside the right edge, and each later item sits one
	/// width further left. For example, with width 500 and size 120 the items are at 190, 70, -50
	/// and so on. The edge slack is then measured from the resulting outermost items.
	/// </summary>
	public override void InflateWithItems(DynamicScrollData[] initialData, float sizeOfData) {
		sizeOfItem = sizeOfData;
		this.totalDistanceDragged = Vector3.zero;
		this.toRemove = new List<DynamicItemManager.RemoveInfo>();
		
		// Keys are the 0-based positions in initialData, and these are the indices that
		// getGoodIndex and CreateAt* look up.
		indexToData = new Dictionary<int, DynamicScrollData>();
		int counter = 0;
		
		foreach(DynamicScrollData ds in initialData){
			indexToData.Add(counter++,ds);
		}

		DestroyCurrentItems();
		
		managedItems = new List<DynamicItem> ();
		for (int i = 0; i < howManyCreate(); i++) {

			DynamicItem item = CreateItem(i, initialData[i]);
			if (managedItems.Count >= 1) {
				SetLocalPositionX(item, managedItems[managedItems.Count - 1].getLocalX() - sizeOfItem);
			} else {
				SetLocalPositionX(item, getRightX() - sizeOfItem * 0.5f);
			}
			item.GetComponent<AnchoredWidget>().Revalidate();
			item.SetContentActive(true);
			setItemScale(item);
			managedItems.Add(item);
		}
		
		distanceToCreateItemAtLeft = getLeftX() - getNextLeftPosition().position;
		distanceToCreateItemAtRight =  getNextRightPosition().position - getRightX();

	}

	public override int howManyCreate() {
		// Enough items to cover the widget width, capped by the data count. For example, width 500
		// and size 120 give Ceil(4.17) = 5.
		return Mathf.Min(Mathf.CeilToInt(GetComponent<AnchoredWidget>().Width / (sizeOfItem)), indexToData.Count);
	}

	public override void recalculateScale() {
		foreach(DynamicItem item in managedItems){
			setItemScale(item);
			item.gameObject.SetActive(true);
			item.GetComponent<AnchoredWidget>().Revalidate();
		}
	}

	/// <summary>
	/// Matches by currentData.equals. Returns Vector3.zero when no managed item holds the data,
	/// which cannot be told apart from an item at the origin.
	/// </summary>
	public override Vector3 getPositionOfData(DynamicScrollData data) {
		foreach(DynamicItem item in managedItems){
			if(item.currentData.equals(data)){
				return item.GetComponent<AnchoredWidget>().GetLocalPosition();
			}
		}
		return Vector3.zero;
	}


	public void ForceMovement(Vector3 movement) {

		// A rightward move shrinks the left slack and grows the right slack by the same amount;
		// RemoveItems then restores both ranges.
		totalDistanceDragged += movement;
		distanceToCreateItemAtLeft -= movement.x;
		distanceToCreateItemAtRight += movement.x;
		toRemove.Clear();
		
		
		foreach (DynamicItem di in managedItems) {
			MoveItem(di, movement);	
		}
		RemoveItems(true);
		
		if(onSuccesfullInform != null)
			onSuccesfullInform();
	}

	public float getRightX() {
		return GetComponent<AnchoredWidget>().Width / 2;
	}
	
	public float getLeftX() {
		return - GetComponent<AnchoredWidget>().Width / 2;
	}
	
	private PositionInfo getNextLeftPosition() {
		float bestPosition = float.MaxValue;
		int indexAtList = -1;
		for (int i = 0; i < managedItems.Count; i++) {
			float localX = managedItems[i].getLocalX();
			if (localX < bestPosition) {
				indexAtList = i;
				bestPosition = localX;
			}
		}
		if (indexAtList == -1) {
			return new PositionInfo(indexAtList, getLeftX(),indexAtList);
		}
		return new PositionInfo(managedItems[indexAtList].index, bestPosition - sizeOfItem,indexAtList);
	}

	private PositionInfo getNextRightPosition() {
		float bestPosition = float.MinValue;
		int indexAtList = -1;
		for (int i = 0; i < managedItems.Count; i++) {
			float localX = managedItems[i].getLocalX();
			if (localX > bestPosition) {
				indexAtList = i;
				bestPosition = localX;
			}
		}
		if (indexAtList == -1) {
			return new PositionInfo(indexAtList, 0f,indexAtList);
		}
		return new PositionInfo(managedItems[indexAtList].index , bestPosition + sizeOfItem,indexAtList);
	}

	private PositionInfo getNextLeftPositionItem() {
		float bestPosition = float.MaxValue;
		int indexAtList = -1;
		for (int i = 0; i < managedItems.Count; i++) {
			float localX = managedItems[i].getLocalX();
			if (localX < bestPosition) {
				indexAtList = i;
				bestPosition = localX;
			}
		}


		return new PositionInfo(managedItems[indexAtList].index + 1 , bestPosition - sizeOfItem,indexAtList);
	}

	private PositionInfo getNextRightPositionItem() {
		float bestPosition = float.MinValue;
		int indexAtList = -1;
		for (int i = 0; i < managedItems.Count; i++) {
			float localX = managedItems[i].getLocalX();
			if (localX > bestPosition) {
				indexAtList = i;
				bestPosition = localX;
			}
		}

		return new PositionInfo(managedItems[indexAtList].index - 1 , bestPosition + sizeOfItem,indexAtList);
	}

	/// <summary>
	/// Recurses until a pass pools or creates nothing, so a large jump can add or remove several
	/// items in one call.
	/// </summary>
	public void RemoveItems(bool actionDone) {
		if (!actionDone) return;
		toRemove.Sort((RemoveInfo a, RemoveInfo b) => a.index.CompareTo(b.index));

		bool hasDoneAction = false;
		if (distanceToCreateItemAtLeft > sizeOfItem) 
			hasDoneAction |= RemoveAtLeft();
		if (distanceToCreateItemAtRight > sizeOfItem) 
			hasDoneAction |= RemoveAtRight();

		if (distanceToCreateItemAtLeft < 0f) 
			hasDoneAction |= CreateAtLeft();	
		if (distanceToCreateItemAtRight < 0f) 
			hasDoneAction |= CreateAtRight();


		RemoveItems(hasDoneAction);
	}

	/// <summary>
	/// Pools the leftmost item. When the strip is not endless and that item's index is negative,
	/// the item is kept and false is returned.
	/// </summary>
	private bool RemoveAtLeft () {
		PositionInfo next = getNextLeftPosition();
		next.index = getGoodIndex(next.index);

		if(next.index < 0) return false;

		pool.Push(managedItems[next.indexAtList].gameObject);
		managedItems.RemoveAt(next.indexAtList);
		distanceToCreateItemAtLeft -= sizeOfItem;
		
		return true;
	}

	private bool RemoveAtRight () {
		PositionInfo next = getNextRightPosition();
		next.index = getGoodIndex(next.index);

		if(next.index < 0) return false;
		
		pool.Push(managedItems[next.indexAtList].gameObject);
		managedItems.RemoveAt(next.indexAtList);
		distanceToCreateItemAtRight -= sizeOfItem;

		return true;
	}

	/// <summary>
	/// The new item takes the next data index after the leftmost one and sits one width further
	/// left. It is created only when that index, wrapped by getGoodIndex, exists in indexToData, so
	/// a non-endless strip stops at its last data entry.
	/// </summary>
	private bool CreateAtLeft () {


		PositionInfo next = getNextLeftPositionItem();

		if(indexToData.ContainsKey(getGoodIndex(next.index))){
			distanceToCreateItemAtLeft += sizeOfItem;
			
			DynamicItem createdItem = CreateItem(next.index , indexToData[getGoodIndex(next.index)]);
			
			SetLocalPositionX(createdItem,next.position);
			managedItems.Add(createdItem);
			createdItem.SetContentActive(visibilityCheck(createdItem));
			createdItem.GetComponent<AnchoredWidget>().Revalidate();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Mirror of CreateAtLeft: the new item takes the previous data index and sits one width right
	/// of the rightmost item, so it stops before index 0 unless the strip is endless.
	/// </summary>
	private bool CreateAtRight () {
		PositionInfo next = getNextRightPositionItem();
		
		if(indexToData.ContainsKey(getGoodIndex(next.index))){
			distanceToCreateItemAtRight += sizeOfItem;
			
			DynamicItem createdItem = CreateItem(next.index , indexToData[getGoodIndex(next.index)]);
			
			SetLocalPositionX(createdItem,next.position);
			managedItems.Add(createdItem);
			createdItem.SetContentActive(visibilityCheck(createdItem));
			createdItem.GetComponent<AnchoredWidget>().Revalidate();
			return true;
		}
		
		return false;
	}

	
	private bool visibilityCheck(DynamicItem item){
		return true;
	}

	public void MoveItem(DynamicItem item, Vector3 change){
		
		AddToLocalPositionX(item,change.x);		

		setItemScale(item);
		if(visibilityCheck(item))
			HandleItemInsideBounds(item);
		else
			HandleItemOutsideBounds(item);
	}


	private void setItemScale(DynamicItem item){
		// Vector3.Lerp clamps t to 0..1. With divideParam 10 and the default vectors, an item at x
		// = 5 gives t = 0.5 and scale 0.75, and any item 10 or more units away gets 0.5.
		float dist = Vector3.Distance(item.GetComponent<AnchoredWidget>().GetLocalPosition(), Vector3.zero) / divideParam;
		item.transform.localScale = Vector3.Lerp(biggerVec, smallerVec, dist);
	}

	private void AddToLocalPositionX(DynamicItem item, float value) {
		Vector3 actualPosition = item.GetComponent<AnchoredWidget>().GetLocalPosition();
		item.GetComponent<AnchoredWidget>().SetLocalPosition(actualPosition.addToX(value));
	}

	private void SetLocalPositionX(DynamicItem item, float value) {
		// Overwrites y and z with 0, so items always lie on the widget's horizontal axis.
		item.GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(value,0,0));
	}
	
	void HandleItemOutsideBounds(DynamicItem item){
	}
	
	void HandleItemInsideBounds(DynamicItem item){
	}
	

	private void OnDestroy() {
		DestroyCurrentItems();
	}

	private void DestroyCurrentItems() {

		foreach (DynamicItem item in managedItems) {
			pool.Push(item.gameObject);
		}
	}

	public override float endDragMovement() {
		return specialMovementOffset;
	}

	public override void cleanOnStart() {
		specialMovementOffset = 0;
	}

	/// <summary>
	/// Handles leftward drags. Space equals the rightmost item's x minus the right edge, so the
	/// drag passes freely while that item is past the edge. Otherwise it is damped by the remaining
	/// gap until the offset reaches -allowedOffset. For example, movement -20, gap 40 and moveParam
	/// 10 give -5.
	/// </summary>
	private float CanIMoveRight(float movement) {
		if (movement > 0 || float.IsNaN(movement)) return 0f;
		PositionInfo next = getNextRightPosition();
		if (endless) return movement;
		float ownBorder = getRightX() + sizeOfItem;
		float nextBorder = next.position;
		float space = nextBorder - ownBorder;
		if (space > 0) {
			specialMovementOffset = 0;
			return movement;  
		}
		if (specialMovementOffset > -allowedOffset) {
			// A NaN result is kept out of the offset, though it is still returned.
			float shouldMove = (movement / Mathf.Abs(nextBorder - ownBorder)) * moveParam;
			specialMovementOffset += float.IsNaN(shouldMove) ? 0f : shouldMove;
			return shouldMove;
		}
		return 0;
	}
	
	/// <summary>
	/// Handles rightward drags. The drag passes freely unless the leftmost item holds the last data
	/// index. From then on it is damped by the distance between the leftmost item and the left
	/// edge, up to +allowedOffset.
	/// </summary>
	private float CanIMoveLeft(float movement) {
		if (movement < 0 || float.IsNaN(movement)) return 0;
		PositionInfo next = getNextLeftPosition();
		
		if(endless)	return movement;
		
		if(next.index != indexToData.Count - 1){
			specialMovementOffset = 0;
			return movement;
		}
		
		if (specialMovementOffset < allowedOffset) {
			float ownBorder = getLeftX() - sizeOfItem;
			
			float shouldMove = (movement / Mathf.Abs(next.position - ownBorder)) * moveParam;
			specialMovementOffset += float.IsNaN(shouldMove) ? 0f : shouldMove;
			return shouldMove;
		}
		return 0; 

	}
	
	/// <summary>
	/// Only an endless strip wraps: with 5 entries, -1 becomes -1 + 5*Ceil(1 + 1/5) = -1 + 5*1 = 4,
	/// and 7 becomes 7 % 5 = 2. Otherwise the index is returned unchanged, even when it is out of
	/// range.
	/// </summary>
	private int getGoodIndex(int indexToGet){
		if(endless){
			indexToGet = indexToGet < 0 ? indexToGet + indexToData.Count * Mathf.CeilToInt(1 + ((-indexToGet) / indexToData.Count)) : indexToGet;
			indexToGet = indexToGet >= indexToData.Count ? indexToGet % indexToData.Count : indexToGet;
			return indexToGet;
		}
		return indexToGet;
	}
}
