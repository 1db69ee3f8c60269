/*
 * Keeps a vertical list of recycled rows over the viewport, shifting them by drag amounts and
 * swapping rows in and out as they cross its edges. InflateWithItems maps data indices to data,
 * lays out the first rows from the top down, and seeds two gap counters. InformManagedItems clamps
 * each movement, moves every row, then lets RemoveItems pool rows that drifted a full row outside
 * and create rows where a gap opened, repeating until nothing changes. Rows sit in managedItems in
 * creation order, not screen order, so the top and bottom rows are found by scanning local y.
 */
using UnityEngine;
using System.Collections.Generic;
using Chui;

public class AxisYItemManager : DynamicItemManager
{
    /// <summary>
    /// Shrinks as rows move up (positive y) and grows as they move down; once it exceeds sizeOfItem
    /// the lowest row is pooled, and once it drops below zero a row is added under the lowest one.
    /// </summary>
    private float distanceToCreateItemAtTop;
    /// <summary>
    /// Mirror of the bottom counter: grows with positive movement and drives pooling and creation
    /// at the top.
    /// </summary>
    private float distanceToCreateItemAtBottom;
    private int counter = 0;

    public override void InformManagedItems(Vector3 movement, bool allowOverMaximum)
    {
        float moveUp = CanIMoveUp(movement.y);
        float moveDown = CanIMoveDown(movement.y);

        // Negative movement is limited by CanIMoveUp, positive or zero movement by CanIMoveDown.
        if (movement.y < 0)
            movement.y = moveUp;
        else
            movement.y = moveDown;

        // Nothing moves unless the clamp chosen for the movement's sign still leaves movement in
        // that direction, so a zero movement never passes.
        if (moveUp < 0 || moveDown > 0)
        {
            // The running total holds only clamped movement; DynamicScroll reads its y to place
            // the slider.
            totalDistanceDragged += movement;

            distanceToCreateItemAtBottom -= movement.y;
            distanceToCreateItemAtTop += movement.y;

            toRemove.Clear();

            foreach (DynamicItem item in managedItems)
                MoveItem(item, movement);

            // Passing true forces at least one pass of pooling and creation after the rows have
            // moved.
            RemoveItems(true);

            if (onSuccesfullInform != null)
                onSuccesfullInform();
        }
    }


    public override void InflateWithItems(DynamicScrollData[] initialData, float sizeOfData)
    {
        sizeOfItem = sizeOfData;

        // Earlier drag offset and data map are discarded, so a new inflate starts with the first
        // entry at the top.
        totalDistanceDragged = Vector3.zero;
        toRemove = new List<RemoveInfo>();
        indexToData = new Dictionary<int, DynamicScrollData>();

        int index = 0;
        // Keys are positions in initialData starting at 0; later create and move checks test
        // neighbouring keys to find the ends of the data.
        foreach (DynamicScrollData data in initialData)
            indexToData.Add(index++, data);

        // Rows from an earlier inflate go back to the pool before the list is replaced.
        DestroyCurrentItems();
        managedItems = new List<DynamicItem>();

        // Example: viewport height 1000 and sizeOfItem 300 give ceil(3.33) = 4 rows if there are
        // at least four entries, with centres at 350, 50, -250 and -550; the first row's top edge
        // sits on the viewport top.
        for (int i = 0; i < howManyCreate(); i++)
        {
            DynamicItem item = CreateItem(i, initialData[i]);
            if (managedItems.Count >= 1)
                SetLocalPositionY(item, managedItems[managedItems.Count - 1].getLocalY() - sizeOfItem);
            else
                SetLocalPositionY( item,  getTopY() - sizeOfItem * 0.5f);
            
            item.SetContentActive(true);
            managedItems.Add(item);
        }

        // default startup offsets
        distanceToCreateItemAtBottom = getBottomY() - getNextBottomPosition().position;
        distanceToCreateItemAtTop = getTopY() - getNextTopPosition().position;
    }

    public override int howManyCreate()
    {
        // Enough rows to cover the viewport height, rounded up, but never more than there are
        // entries; zero when there is no data.
        return Mathf.Min(
            Mathf.CeilToInt(
                GetComponent<AnchoredWidget>().Height / sizeOfItem),
                indexToData.Count);
    }

    public float getTopY()
    {
        // Rows are placed in this widget's local space, so its edges are at plus and minus half
        // its height.
        return GetComponent<AnchoredWidget>().Height / 2;
    }

    public float getBottomY()
    {
        return -GetComponent<AnchoredWidget>().Height / 2;
    }

    #region private methods
    /// <summary>
    /// Finds the row with the lowest local y (the first found on ties) and returns its data index,
    /// its bottom edge (centre minus half a row) and its list slot; with no rows it returns index
    /// -1 and position 0.
    /// </summary>
    private PositionInfo getNextBottomPosition()
    {
        float position = float.MaxValue;
        int index = -1;
        for (int pos = 0; pos < managedItems.Count; pos++)
        {
            float local = managedItems[pos].getLocalY();
            if (local < position)
            {
                index = pos;
                position = local;
            }
        }

        if (index == -1)
            return new PositionInfo(index, 0, index);
        return new PositionInfo(managedItems[index].index, position - sizeOfItem * 0.5f, index);
    }

    /// <summary>
    /// Same scan for the highest row, but the position returned is its centre plus a full row;
    /// CanIMoveUp and the top gap seed both read this value.
    /// </summary>
    private PositionInfo getNextTopPosition()
    {
        float position = float.MinValue;
        int index = -1;
        for (int pos = 0; pos < managedItems.Count; pos++)
        {
            float local = managedItems[pos].getLocalY();
            if (local > position)
            {
                index = pos;
                position = local;
            }
        }
       
        if(index == -1)
            return new PositionInfo(index, 0, index);
        return new PositionInfo(managedItems[index].index, position + sizeOfItem, index);
    }

    // used for the enlargment
    private PositionInfo getNextBottomPositionItem()
    {
        // Gives the slot for a new row under the lowest one: the next data index and a centre one
        // full row lower. Example: lowest row index 7 at -550 with sizeOfItem 300 gives index 8 at
        // -850.
        float position = float.MaxValue;
        int index = -1;
        for (int pos = 0; pos < managedItems.Count; pos++)
        {
            float local = managedItems[pos].getLocalY();
            if (local < position)
            {
                index = pos;
                position = local; 
            }
        }

        if (index == -1)
            return new PositionInfo(index, 0, index);
        return new PositionInfo(managedItems[index].index + 1, position - sizeOfItem, index);
    }

    /// <summary>
    /// Mirror for a new row above the highest: the previous data index, which is -1 when the top
    /// row holds entry 0, and a centre one row higher.
    /// </summary>
    private PositionInfo getNextTopPositionItem()
    {
        float position = float.MinValue;
        int index = -1;
        for (int pos = 0; pos < managedItems.Count; pos++)
        {
            float local = managedItems[pos].getLocalY();
            if (local > position)
            {
                index = pos;
                position = local;
            }
        }

        if (index == -1)
            return new PositionInfo(index, 0, index);
        return new PositionInfo(managedItems[index].index - 1, position + sizeOfItem, index);
    }
    #endregion

    #region Dynamic Create Remove
    /// <summary>
    /// Runs again after each change, so one big drag can add or remove several rows. It repeats
    /// while any action of a pass succeeds.
    /// </summary>
    public void RemoveItems(bool actionDone)
    {
        if (!actionDone)
            return;

        toRemove.Sort((a, b) =>
        {
            return a.index.CompareTo(b.index);

        });

        bool didPerform = false;

        // Removal needs a gap larger than a whole row, creation only a negative gap, so a gap
        // between 0 and sizeOfItem leaves the rows alone; each action moves its counter by one
        // row, which lets the recursion settle.
        if (distanceToCreateItemAtBottom > sizeOfItem)
            didPerform |= RemoveAtBottom();

        if (distanceToCreateItemAtTop > sizeOfItem)
            didPerform |= RemoveAtTop();

        if (distanceToCreateItemAtBottom < 0)
            didPerform |= CreateAtBottom();

        if (distanceToCreateItemAtTop < 0)
            didPerform |= CreateAtTop();
        
        RemoveItems(didPerform);
    }

    bool RemoveAtBottom()
    {
        PositionInfo info = getNextBottomPosition();

        // An index below zero means there are no rows to pool.
        if (info.index < 0)
            return false;

        // The lowest row goes back to the pool and leaves the list, and its gap counter drops by
        // one row.
        pool.Push(managedItems[info.indexAtList].gameObject);
        managedItems.RemoveAt(info.indexAtList);
        distanceToCreateItemAtBottom -= sizeOfItem;
        return true;
    }

    bool RemoveAtTop()
    {
        PositionInfo info = getNextTopPosition();

        if (info.index < 0)
            return false;

        pool.Push(managedItems[info.indexAtList].gameObject);
        managedItems.RemoveAt(info.indexAtList);
        distanceToCreateItemAtTop -= sizeOfItem;
        return true;
    }


    bool CreateAtBottom()
    {
        PositionInfo info = getNextBottomPositionItem();

        // Creation stops at the ends of the data, where the neighbouring key is missing from
        // indexToData.
        if (indexToData.ContainsKey(info.index))
        {
            // The counter is raised before the row exists, so the next recursive pass already sees
            // the gap one row smaller.
            distanceToCreateItemAtBottom += sizeOfItem;
            DynamicItem item = CreateItem(info.index, indexToData[info.index]);
            SetLocalPositionY(item, info.position);
            // Appended at the end of the list regardless of its screen position.
            managedItems.Add(item);
            // A new row shows its content only if it already overlaps the viewport bounds.
            item.SetContentActive(visibilityCheck(item));
            item.GetComponent<AnchoredWidget>().Revalidate();
            return true;
        }
        return false;
    }

    bool CreateAtTop()
    {
        PositionInfo info = getNextTopPositionItem();

        if (indexToData.ContainsKey(info.index))
        {
            distanceToCreateItemAtTop += sizeOfItem;
            DynamicItem item = CreateItem(info.index, indexToData[info.index]);
            SetLocalPositionY(item, info.position);
            managedItems.Add(item);
            item.SetContentActive(visibilityCheck(item));
            item.GetComponent<AnchoredWidget>().Revalidate();
            return true;
        }
        return false;
    }
    #endregion
    
    bool visibilityCheck(DynamicItem item)
    {
        // Always true when overrrideVisibilty is set; otherwise the row counts as visible when
        // either Utilities check passes on the manager's and the row's collider bounds.
        if (overrrideVisibilty)
            return true;

        bool inTopBounds = Utilities.ConstainTop(bounds, item.bounds);
        bool inBottomBounds = Utilities.ConstainBottom(bounds, item.bounds);

        return inBottomBounds || inTopBounds;
    }

    #region move item
    public void MoveItem(DynamicItem item, Vector3 change)
    {
        AddToLocalPositionY(item, change.y);
        
        // Rows stay alive while off screen; only their content child is switched, and only when
        // its state actually changes.
        if (visibilityCheck(item))
            HandleItemInsideBounds(item);
        else
            HandleItemOutsideBounds(item);
    }

    void AddToLocalPositionY(DynamicItem item, float value)
    {
        Vector3 local = item.GetComponent<AnchoredWidget>().GetLocalPosition();
        item.GetComponent<AnchoredWidget>().SetLocalPosition(local.addToY(value));
 
    }

    void SetLocalPositionY(DynamicItem item, float value)
    {
        // Also resets x and z to 0.
        item.GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(0, value, 0));
    }
    #endregion

    #region ItemBoundsChecks
    void HandleItemOutsideBounds(DynamicItem item)
    {
        if (item.contentActive)
            item.SetContentActive(false);
    }

    void HandleItemInsideBounds(DynamicItem item)
    {
        if (!item.contentActive)
            item.SetContentActive(true);
    }
    #endregion

    void OnDestroy()
    {
        DestroyCurrentItems();
    }

    #region custom destroy
    private void DestroyCurrentItems()
    {
        // Returns every managed row's object to the pool without clearing managedItems;
        // InflateWithItems replaces the list afterwards.
        foreach (DynamicItem item in managedItems)
        {
            pool.Push(item.gameObject);
        }
    }
    #endregion

    float CanIMoveUp(float movement)
    {
        PositionInfo nextTop = getNextTopPosition();

        // Allowed when an entry exists above the top row or the position test passes; then
        // totalDistanceDragged.y is kept from going below 0. Example: with 20 dragged and a
        // request of -50 it returns -20, landing exactly on 0.
        if (indexToData.ContainsKey(nextTop.index - 1) || getTopY() + sizeOfItem * 0.5f - nextTop.position + movement <= 0)
        {// we are good to go
            if (totalDistanceDragged.y + movement >= 0)
                return movement;
            else
                return -totalDistanceDragged.y;
        }
        else
            return 0;

    }

    float CanIMoveDown(float movement)
    {
        PositionInfo nextBottom = getNextBottomPosition();

        // Passes the movement through unchanged when an entry exists below the lowest row or the
        // bottom test passes, otherwise returns 0; there is no clamp on totalDistanceDragged here.
        if (indexToData.ContainsKey(nextBottom.index + 1) || getBottomY() + sizeOfItem * 0.5f >= nextBottom.position + movement)
        {
            return movement;
        }
        else
            return 0;

    }
}
