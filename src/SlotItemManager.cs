/*
 * Pages through an array of DynamicScrollData in packs, each a copy of disposableContainer holding
 * howManyCreate items. InflateWithItems builds pack 0; a move first builds the neighbouring pack
 * just off one side, then animates every pack by one pack width plus a 30% item gap, and when the
 * animation ends destroys the pack that left view and calls onMovementFinish. movingElements
 * blocks further moves until Update or that callback clears it. A pack's index picks its slice of
 * data, so pack k shows items k*n to k*n+n-1.
 */
using UnityEngine;
using Chui;
using System;
using System.Collections.Generic;
using System.Linq;
 

public class SlotItemManager : DynamicItemManager
{
    public float sizeOfData;
    public float offsetX;
    public GameObject disposableContainer;
    public DynamicScrollData[] itemsData;
    /// <summary>
    /// True while a pack animation runs; move requests are dropped meanwhile.
    /// </summary>
    private bool movingElements;
    List<Container> containers = new List<Container>();
    MovePacksAnimation simpleAnimation;
    bool elementsOnXAxis = true;
    float heightOfData;

    private float packSize
    {
        get
        {
            return disposableContainer.GetComponent<AnchoredWidget>().Width;
        }
    }



    public override void InflateWithItems(DynamicScrollData[] initialData, float sizeOfData)
    {
        // Stored before building, as howManyCreate and item positions read it.
        this.sizeOfData = sizeOfData;
        itemsData = initialData;
        containers.Add(createNewPackOfItems(initialData, 0));
    }

    /// <summary>
    /// Switches to vertical stacking with the given row height; call before InflateWithItems, since
    /// pack size and positions depend on it.
    /// </summary>
    public void setElementPutAxis(bool elementsOnXAxis, float heightOfData)
    {
        this.elementsOnXAxis = elementsOnXAxis;
        this.heightOfData = heightOfData;
    }

    public Action onMovementFinish;

    public void MovePackRight()
    {
        if (movingElements)
        {
            return;
        }
        getNewPackOnTheLeft(itemsData);
        // Offset example: with 6 items of 100 per pack, every pack moves 6*100 + 30 = 630 to the
        // right, after which the highest-index pack, now off the right side, is removed.
        simpleAnimation = new MovePacksAnimation(containersToGameObjectArray(), 0.35f, ((this.sizeOfData * howManyCreate()) + this.sizeOfData*0.3f), () =>
        {
            RemoveContainer(GetMaxIndexContainer());
            movingElements = false;
            if (onMovementFinish != null)
            {
                onMovementFinish();
            }
        });
        movingElements = true;
    }

    public void MovePackLeft()
    {
        if (movingElements)
        {
            return;
        }
        getNewPackOnTheRight(itemsData);
        // Mirror of MovePackRight: the new pack comes in from the right and the lowest-index pack
        // is removed.
        simpleAnimation = new MovePacksAnimation(containersToGameObjectArray(), 0.35f, -((this.sizeOfData * howManyCreate()) + this.sizeOfData*0.3f), () =>
        {
            RemoveContainer(GetMinIndexContainer());
            movingElements = false;
            if (onMovementFinish != null)
            {
                onMovementFinish();
            }
        });
        movingElements = true;
    }

    private GameObject[] containersToGameObjectArray()
    {
        var gameObjects = new List<GameObject>();
        for (int i = 0; i < containers.Count; i++)
        {
            gameObjects.Add(containers[i].gameObject);
        }
        return gameObjects.ToArray();
    }



    private void RemoveContainer(Container toRemove)
    {
        containers.Remove(toRemove);
        // Items parented to this pack are dropped from managedItems before it is destroyed with
        // them.
        managedItems.RemoveAll(item => item.transform.parent == toRemove.transform);
        Destroy(toRemove.gameObject);
    }

    void Update()
    {
        if (movingElements && simpleAnimation != null)
        {
            // Do returning true ends the animation and allows the next move.
            movingElements = !simpleAnimation.Do(Time.deltaTime);
        }
    }

    Container generateNewContainer(int index)
    {
        GameObject container = GameObject.Instantiate(disposableContainer);
        container.transform.parent = this.transform;
        container.transform.localScale = Vector3.one;
        container.GetComponent<AnchoredWidget>().SetLocalPosition(Vector3.zero);
        container.name = "SlotsContainer";
        return new Container(container, index);
    }

    class Container
    {
        public GameObject gameObject;
        public Transform transform
        {
            get
            {
                return gameObject.transform;
            }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public int index;
        public Container(GameObject gObj, int index)
        {
            gameObject = gObj;
            this.index = index;
        }
    }

    Container createNewPackOfItems(DynamicScrollData[] initialData, int containerIndex)
    {
        Container packOfItems = generateNewContainer(containerIndex);
        // Slots whose data index falls outside the array or holds null are skipped, so edge packs
        // can be partly empty: with 7 items and 3 per pack, pack 2 creates only item 6.
        for (int i = 0; i < howManyCreate(); i++)
        {
            DynamicScrollData data = getDataForContainer(containerIndex, i);
            if (data == null)
            {
                continue;
            }

            DynamicItem itemToSet = CreateItem(i, data);
            itemToSet.transform.parent = packOfItems.transform;
            itemToSet.GetComponent<AnchoredWidget>().SetLocalPosition(getPositionInPack(i));
            itemToSet.GetComponent<AnchoredWidget>().Revalidate();
            itemToSet.SetContentActive(true);
            managedItems.Add(itemToSet);
        }
        return packOfItems;
    }

    Vector3 getPositionInPack(int indexInPack)
    {
        if (elementsOnXAxis)
        {
            // Lays items left to right from the left edge of this widget: width 600 and size 100
            // put slot 0 at x = -250 and slot 5 at 250, before offsetX.
            return new Vector3(-GetComponent<AnchoredWidget>().Width * 0.5f + ((sizeOfData) * 0.5f) + (sizeOfData) * indexInPack + offsetX, 0f);
        }
        else
        {
            // Vertical mode stacks rows downward from half a row above the centre.
            return new Vector3(0, heightOfData * 0.5f - heightOfData * indexInPack);
        }
    }

    private DynamicScrollData getDataForContainer(int indexOfContainer, int indexOfItem)
    {
        int index = indexOfContainer * howManyCreate() + indexOfItem;
        if (isThisItemIndexAllowed(index) && itemsData[index] != null)
        {
            return itemsData[index];
        }
        else
        {
            return null;
        }
    }

    Container getNewPackOnTheRight(DynamicScrollData[] initialData)
    {
       int index = GetNextRightIndexContainer();
        Container newPackOfItems = createNewPackOfItems(initialData, index);
        // New packs start one pack width plus a 30% gap off to the side, the same distance the
        // move animation covers.
        newPackOfItems.GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(sizeOfData * howManyCreate() + sizeOfData * 0.3f, 0));
        containers.Add(newPackOfItems);
        return newPackOfItems;
    }

    Container getNewPackOnTheLeft(DynamicScrollData[] initialData)
    {
        int index = GetNextLeftIndexContainer();
        Container newPackOfItems = createNewPackOfItems(initialData, index);
        newPackOfItems.GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(-sizeOfData * howManyCreate() - sizeOfData * 0.3f, 0));
        containers.Add(newPackOfItems);
        return newPackOfItems;
    }

    private bool isThisItemIndexAllowed(int index)
    {
        return itemsData.Length > index && !(index < 0);
    }

    public bool CanGoRight()
    {
        // With 7 items and 3 per pack, the remainder makes paddedLength 8; after pack 2 the next
        // index 3 gives 9, which is not below 8, so no further move.
        int paddedLength = itemsData.Length % howManyCreate() == 0 ? itemsData.Length: itemsData.Length + 1;
        return GetNextRightIndexContainer() * howManyCreate() < paddedLength;
    }

    public bool CanGoLeft()
    {
        // Pack indices below zero hold no data, so moving left stops at pack 0.
        return GetNextLeftIndexContainer() >= 0;
    }

    private int GetNextRightIndexContainer()
    {
        return GetMaxIndexContainer().index + 1;
    }
    private int GetNextLeftIndexContainer()
    {
        return GetMinIndexContainer().index - 1;
    }

    private Container GetMaxIndexContainer()
    {
        if(containers == null || containers.Count == 0)
        {
            // With no packs, a placeholder of index -1 is returned, so the next right index
            // becomes 0.
            return new Container(null, -1);
        }
        int maxIndex = Int32.MinValue;
        int indexInList = -1;
        for (int i = 0; i < containers.Count; i++)
        {
            if (containers[i].index > maxIndex)
            {
                maxIndex = containers[i].index;
                indexInList = i;
            }
        }
        return containers[indexInList];
    }

    private Container GetMinIndexContainer()
    {

        if (containers == null || containers.Count == 0)
        {
            return new Container(null, -1);
        }
        int minIndex = Int32.MaxValue;
        int indexInList = -1;
        for (int i = 0; i < containers.Count; i++)
        {
            if (containers[i].index < minIndex)
            {
                minIndex = containers[i].index;
                indexInList = i;
            }
        }
        return containers[indexInList];
    }

    /// <summary>
    /// Number of whole items that fit: width 650 with items of 100 gives 6.
    /// </summary>
    public override int howManyCreate()
    {
        if (elementsOnXAxis)
        {
            return (int)Mathf.Floor(GetComponent<AnchoredWidget>().Width / sizeOfData);
        }
        else
        {
            return (int)Mathf.Floor(GetComponent<AnchoredWidget>().Height / heightOfData);
        }
    }
}
