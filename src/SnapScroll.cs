/*
 * Drags a content widget vertically and, on release, animates it so the item nearest a fixed snap
 * point lands on that point. Init records the items, taking the first item's position as the snap
 * point, plus optional callbacks for drag start and end. Drag events move content by the scaled
 * vertical touch delta; on release DecideWhereToSnap picks a target and Update lerps toward it
 * over timeOfSwap seconds.
 */
using Chui;
using UnityEngine;
using System;

public class SnapScroll : Content {
    public DragListener dragListener;
    public Widget content;
    public Vector3 moveTreshold = new Vector3(0, 3, 0);
    float direction = 1f;
    float timeOfSwap = 0.18f;
    float timeOfBounce = 0.05f;

    float scaleHelper = 1f;
    Vector3 dragStartPosition;
    Vector3 dragContentStartPosition;
    Vector3 lastDragPosition;
    float dragYDistance;
    float distanceDraged;
    float timeDraged;

    bool moveToTarget;
    bool bouncingMove;
    float moveProgress;
    Vector3 realStartContentPosition;

    Vector3 targetPosition;
    Vector3 startPosition;
    float timePassed;


    GameObject[] items;
    float sizeYItem;
    Vector3 snapPosition;

    System.Action ExternalOnDragStarted;
    System.Action ExternalOnDragEnded;
    public bool isDragging;

    void Start() {
        dragListener = Chui.Util.GetDragListener(gameObject);
        dragListener.onDragStarted.Add(OnDragStarted);
        dragListener.onDragMoved.Add(OnDragMoved);
        dragListener.onDragEnded.Add(OnDragEnded);
        widget = GetComponent<Widget>();
        // Kept in world space so returnToOrigin can lerp back to where content began.
        realStartContentPosition = content.transform.position;
    }

    void Update()
    {
        if (moveToTarget)
        {
            move(Time.deltaTime);
        }
    }

    public void Init(float sizeYOfItem, GameObject[] itemsToSnap, float scaleHelperSet, Action onDrag = null, Action onRelase = null)
    {
        this.items = itemsToSnap;
        // items needs at least one element; the first item's world position becomes the fixed snap
        // point.
        this.snapPosition = items[0].transform.position;
        this.sizeYItem =  sizeYOfItem;
        this.scaleHelper = scaleHelperSet;
        this.ExternalOnDragStarted = onDrag;
        this.ExternalOnDragEnded = onRelase;
    }

    /// <summary>
    /// Finds the item closest to the snap point and returns the content position shifted by that
    /// item's offset; for example snap point y 0, nearest item at y 2 and content at y 10 give
    /// target y 8.
    /// </summary>
    public Vector3 DecideWhereToSnap()
    {
        float minDist = float.MaxValue;
        int minDistIndex = 0;
        for (int i = 0; i < items.Length; i++)
        {
            var v = this.snapPosition - items[i].transform.position;
            float dist = v.magnitude;
            if (minDist > dist)
            {
                minDistIndex = i;
                minDist = dist;
            }
        }
        return this.content.transform.position + (this.snapPosition - items[minDistIndex].transform.position);
    }

    bool OnDragStarted(DragListener dl) {
        if (!enabled)
        {
            return true;
        }
        if (ExternalOnDragStarted != null)
        {
            ExternalOnDragStarted();
        }
        distanceDraged = 0f;
        dragContentStartPosition = content.transform.gameObject.GetComponent<AnchoredWidget>().transform.localPosition;
        dragStartPosition = dl.touchInfo.position;
        lastDragPosition = dl.touchInfo.position;
        return true;
    }

    bool OnDragMoved(DragListener dl) {
        if (!enabled)
        {
            return true;
        }
        // Uses the delta since the previous move event, not since drag start, so each event adds
        // only its own step, multiplied by scaleHelper.
        dragYDistance = (dl.touchInfo.position - lastDragPosition).y * scaleHelper;
        lastDragPosition = dl.touchInfo.position;
        content.gameObject.GetComponent<AnchoredWidget>().SetLocalPosition(new Vector3(content.gameObject.transform.localPosition.x,
                                                                                       content.gameObject.transform.localPosition.y + dragYDistance,
                                                                                       content.gameObject.transform.localPosition.z));

        distanceDraged += (dl.touchInfo.position - dragStartPosition).magnitude;
        return true;
    }

    bool OnDragEnded(DragListener dl)
    {
        // Releases during a running snap are ignored, so the snap keeps its target.
        if (moveToTarget || bouncingMove || !enabled)
        {
            return true;
        }
        if (ExternalOnDragEnded != null)
        {
            ExternalOnDragEnded();
        }
        startPosition = content.transform.position;
        targetPosition = DecideWhereToSnap();

        moveProgress = 0f;
        isDragging = false;
        moveToTarget = true;
        timePassed = 0f;
        return true;
    }

    public void returnToOrigin() {
        startPosition = content.gameObject.transform.position;
        targetPosition = realStartContentPosition;

        moveProgress = 0f;
        isDragging = false;
        moveToTarget = true;
        timePassed = 0f;
        dragYDistance = 0f;
    }

    void move(float timeDelta)
    {
        timePassed += timeDelta;
        // Progress is linear in time from a fixed startPosition; with timeOfSwap 0.18 and 0.06
        // second frames each frame covers a third of the way, and the last frame sets the exact
        // target and stops Update moving it.
        float progress = timePassed/timeOfSwap;
        if (progress >= 1f)
        {
            content.gameObject.GetComponent<AnchoredWidget>().SetWorldPosition(targetPosition);
            moveToTarget = false;
        }
        else 
        {
            content.gameObject.transform.GetComponent<AnchoredWidget>().SetWorldPosition(Vector3.Lerp(startPosition, targetPosition, progress));
        }
    }
}
