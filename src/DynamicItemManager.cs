/*
 * Base for managers that turn scroll movement into row placement: it owns the pool of row objects,
 * the index-to-data map and the list of rows in use, and gives virtual defaults that subclasses
 * such as the vertical manager override. Rows come from the pool through CreateItem, get filled
 * from their data, and are handed back to the pool by the subclass. The pool is built on first use
 * and sized by howManyCreate(), so a subclass should set its data and item size before anything
 * reaches it.
 */
using UnityEngine;
using Chui;
using System.Collections.Generic;
using System;

public class DynamicItemManager : MonoBehaviour
{
    public Action onSuccesfullInform;
    public DynamicItem emptyDynamic;
    public GameObject poolParent;
    public GameObject contentPrefab;
    public Action<DynamicItem> afterCreate;
    public bool overrrideVisibilty = false;

    #region Object Pool
    public int countOfItems
    {
        get
        {
            // Zero before any data map exists.
            if (indexToData == null)
                return 0;

            return indexToData.Count;
        }
    }

    public virtual int howManyCreate()
    {
        return -1;
    }
    
    protected ObjectPool pool
    {
        get
        {
            // Built lazily on the first read, with createObjectMethod to make new rows, an action
            // that deactivates returned objects, and poolParent as parent.
            if(_pool == null)
            {
                _pool = new ObjectPool();
               _pool.Init(howManyCreate(), createObjectMethod, (obj) => { obj.SetActive(false); }, poolParent.transform);
            }

            return _pool;
        }
    }

    ObjectPool _pool;
    #endregion

    #region Bounds
    protected Bounds bounds
    {
        get
        {
            // Read fresh from the BoxCollider on each access, so it follows the manager's current
            // world position and size.
            _bounds = gameObject.GetComponent<BoxCollider>().bounds;
            return _bounds;
        }
    }

    Bounds _bounds;
    #endregion

    public Vector3 totalDistanceDragged;
    /// <summary>
    /// Height of one row in the manager's local units; the vertical manager overwrites it when
    /// inflating.
    /// </summary>
    public float sizeOfItem = 600;

    public List<DynamicItem> managedItems;
    protected List<RemoveInfo> toRemove;
    public Dictionary<int, DynamicScrollData> indexToData;

    protected class RemoveInfo
    {
        public RemoveInfo(int index, DynamicItem item, bool removeFromTop)
        {
            this.index = index;
            this.item = item;
            this.removeFromTop = removeFromTop;
        }

        public int index;
        public DynamicItem item;
        public bool removeFromTop;
    }

    protected struct PositionInfo
    {
        /// <summary>
        /// index is a data index, position a local y and indexAtList a slot in managedItems; the
        /// vertical manager sets both indices to -1 when there are no rows.
        /// </summary>
        public PositionInfo(int index, float position, int indexAtList)
        {
            this.index = index;
            this.position = position;
            this.indexAtList = indexAtList;
        }

        public int index;
        public float position;
        public int indexAtList;
    }

    public virtual void recalculateScale()
    {

    }

    public virtual void InformManagedItems(Vector3 movement, bool allowOverMaximum)
    {
    }

    public virtual void InflateWithItems(DynamicScrollData[] initialData, float sizeOfData)
    {

    }

    #region Dynamic Create
    public GameObject createObjectMethod()
    {
        // Builds a fresh row for the pool: a wrapper with its own content instance, left inactive
        // until CreateItem activates it.
        DynamicItem item = Instantiate<DynamicItem>(emptyDynamic);
        GameObject content = Instantiate(contentPrefab);
        item.SetContent(content);
        item.gameObject.SetActive(false);
        item.name = "DynamicItem";
        return item.gameObject;
    }

    public DynamicItem CreateItem(int index, DynamicScrollData data)
    {
        // Data is applied to the content before the object is activated, and the row is reset to
        // the local origin, so callers place it afterwards; afterCreate runs last with the
        // finished row.
        DynamicItem item = pool.Pop().GetComponent<DynamicItem>();
        item.index = index;
        item.transform.parent = transform;
        item.transform.localScale = Vector3.one;
        data.setOnGameObject(item.content);
        item.currentData = data;        
        item.gameObject.SetActive(true);
        item.GetComponent<AnchoredWidget>().SetLocalPosition(Vector3.zero);
        if (afterCreate != null)
            afterCreate(item);

        return item;
    }

    public void RevalidateData()
    {
        for (int i = 0; i < managedItems.Count; i++)
        {
            managedItems[i].Revalidate();
        }            
    }

    public int GetIndexOfData(DynamicScrollData data)
    {
        // Linear scan using the data's own equals; returns the first matching key in dictionary
        // order, or -1.
        foreach (KeyValuePair<int, DynamicScrollData> entry in indexToData)
        {
            if (data.equals(entry.Value))
                return entry.Key;
        }

        return -1;
    }

    #endregion

    public virtual bool isNotEmpty()
    {
        return managedItems != null && managedItems.Count > 0;
    }

    public virtual float sizeOfAll()
    {
        // Example: 10 entries at 600 each give 6000.
        return countOfItems * sizeOfItem;
    }

    public virtual float endDragMovement()
    {
        return 0;
    }

    public virtual void cleanOnStart()
    {

    }

    public virtual Vector3 getPositionOfData(DynamicScrollData data)
    {
        Debug.Log("getPositionOfData is not implemented!");
        return Vector3.zero;
    }

    public bool IsDataVisible(Func<DynamicScrollData, bool> comparator)
    {
        // Checks only rows currently managed, including rows whose content is hidden.
        foreach(DynamicItem item in managedItems)
        {
            if (comparator(item.currentData))
                return true;
        }

        return false;
    }
}
