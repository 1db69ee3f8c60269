/*
 * Turns touch drags, slider drags and timed auto-scroll into movement passed to a
 * DynamicItemManager, which moves and recycles the rows. A drag moves the rows step by step and
 * records each step's distance and time; on release the recent velocity, or the manager's
 * bounce-back request, starts an eased auto-scroll that Update plays frame by frame. Touches and
 * drag starts cancel any running auto-scroll, and every movement refreshes the optional slider
 * from the manager's totalDistanceDragged.
 */
using UnityEngine;
using Chui;
using System;
using System.Collections.Generic;



public class DynamicScroll : Content
{
	#region Variables
	// Touch handling and move
    public DragListener dragListener;
    public Widget content;
    public DynamicItemManager manager;
    public MovementAxis movementAxis = MovementAxis.AxisY;
    private Vector3 dragStartPosition;
    private Vector3 dragContentStartPosition;        
    public Vector3 moveTreshold = new Vector3(0, 3, 0);

    private float sliderMovementParam = 0.1f;


    private Vector3 lastDragPosition;
    private float direction = 1;
    private float timeOfSwap = 0.18f;
    public float scrollPower = 100;
    /// <summary>
    /// Row height from Init; each drag step is limited to half of it.
    /// </summary>
    private float sizeOfItem = 150;
    private float currentSliderPosition = 1;
    private float timeImportAutoScroll = 1;
    private float autoScrollPower = 1;
    public float speefOfDump = 2;
    private float speedOfBounceBack = 0.5f;

    private float howFarToAutoScroll = 200;

    private float time = 0.9f;
    private float currentTime = 999;


    private float dragYDistance;
    private float dragYDistanceSum = 0;
    private float dragXDistance;
    private float dragXDistanceSum = 0;
    private float timeDragStarted;
    private float timeDraged;

    private bool moveToTarget = false;
    private float moveProgress = 0;

    Vector3 realStartContentPosition;

    /// <summary>
    /// Eased progress at the previous frame; Update sends only the difference, so the steps of one
    /// animation add up to its distance times the last eased value.
    /// </summary>
    float lastLerpValue = 0;

    Vector3 lastDragSliderPosition;

    float bottomAnchorSliderOffset;
    float topAnchorSliderOffset;
    float slliderMaxTop;
    float slliderMaxBottom;
    float sliderAreaSize;
    #endregion

    #region Move values
    Vector3 targetPosition;
    Vector3 startPosition;
    #endregion

    #region Velocity and time
    float dragStartTime;
    #endregion

    #region Scroll Bar
    GameObject slider;
    GameObject sliderArea;
    private AnchoredWidget sliderWidget;
    Action<float, GameObject> sliderMove;
    #endregion

    #region Events
    Action onDragStart;
    Action onDragStop;
    #endregion

    class DragEvent
    {
        public float distance;
        public float dt;
    }

    /// <summary>
    /// Distance and time of each step of the current drag, read back newest first by GetVelocity.
    /// </summary>
    List<DragEvent> dragEvents = new List<DragEvent>();
    float lastDragTime;
    bool automove;



    #region map functions
    void Start()
    {        
        Util.GetEventHandlers(gameObject).onTouchBegan.Add(OnTouchBegan);
        dragListener = Util.GetDragListener(gameObject);
        dragListener.onDragStarted.Add(OnDragStarted);
        dragListener.onDragMoved.Add(OnDragMoved);
        dragListener.onDragEnded.Add(OnDragEnded);

        dragListener.dragThreshold = 0;

        widget = GetComponent<Widget>();

        realStartContentPosition = content.transform.position;
    }

    // ### public functions ###
    public void Init(DynamicScrollData[] data, float sizeOfItem)
    {
        this.sizeOfItem = sizeOfItem;
        // The manager is inflated before updateSlider, which reads its data count and item size.
        manager.InflateWithItems(data, sizeOfItem);

        updateSlider();        
    }

    public void SetAfterCreate(Action<DynamicItem> action)
    {
        manager.afterCreate = action;        
    }

    public void Update()
    {
        
        if (automove && manager.isNotEmpty())
        {

            // Time only advances while the manager has rows, so an empty list pauses the animation
            // rather than finishing it.
            currentTime += Time.deltaTime;

            float lerpValue = Tween.EaseOutQuint(currentTime / time);
            float changeValue = 0;
            // Guards against NaN and infinity, which come from dividing by a zero time after
            // setAutoScrollValues(0, 0).
            if (!float.IsNaN(lerpValue) && !float.IsInfinity(lerpValue))
                changeValue = lerpValue - lastLerpValue;
            // The same step goes to x and y; the vertical manager uses only y.
            manager.InformManagedItems(new Vector3(changeValue * howFarToAutoScroll, changeValue * howFarToAutoScroll, 0), false);
            lastLerpValue = lerpValue;
            updateSlider();
            // Stops once elapsed time passes the duration; with duration 0 this ends after the
            // first frame.
            automove = currentTime <= time;
        }
        
    }

    // animation
    public void setAutoScrollValues(float duration, float distance)
    {
        // Calling this with (0, 0) is how touches and drag starts cancel a running animation: the
        // distance is zero, so any frame still played moves nothing.
        howFarToAutoScroll = distance;
        time = duration;
        currentTime = 0;
        lastLerpValue = 0;
        automove = true;
    }

    #region events

    public void SetOnMoveDelegate(Action delegateAction)
    {
        manager.onSuccesfullInform =  delegateAction;
    }

    public void SetOnStartDelegate(Action delegateAction)
    {
        this.onDragStart = delegateAction;
    }

    public void SetOnEndDelegate(Action delegateAction)
    {
        this.onDragStop = delegateAction;
    }

    #endregion

    #region scroll bar
    public void SetSlider(GameObject slider, Action<float, GameObject> sliderMove , float areaSize, bool sliderEnableMovement)
    {
        this.slider = slider;
        this.sliderMove = sliderMove;

        // The listener is added even when movement is off; its callbacks are hooked only when
        // sliderEnableMovement is true.
        DragListener sliderDrag = this.slider.AddComponent<DragListener>();
        if (sliderEnableMovement)
        {
            sliderDrag.onDragStarted.Add(onSliderDragStarted);
            sliderDrag.onDragMoved.Add(onSliderDragMoved);
            sliderDrag.onDragEnded.Add(onSliderDragEnded);
        }

        currentSliderPosition = 1;
        sliderWidget = slider.GetComponent<AnchoredWidget>();

        sliderAreaSize = areaSize;

        // Anchor offsets are saved so updateSlider can restore them before each move.
        bottomAnchorSliderOffset = sliderWidget.bottomAnchor.offset;
        topAnchorSliderOffset = sliderWidget.topAnchor.offset;
    }

    private bool onSliderDragStarted(DragListener dl)
    {
        lastDragSliderPosition = dl.touchInfo.position;
        dragStartTime = Time.time;
        // Grabbing the slider cancels auto-scroll.
        automove = false;
        return true;
    }

    private bool onSliderDragMoved(DragListener dl)
    {
        float size = manager.sizeOfAll();

        // Touch delta converted into the slider's local units through its world scale.
        float change = (dl.touchInfo.position - lastDragSliderPosition).y / sliderWidget.transform.lossyScale.x;

        dragYDistance = change;

        Vector3 local = slider.transform.localPosition;

        // Inside the track the slider moves and the rows move the opposite way, scaled by content
        // size over track size: with sizeOfAll 6000 and a 600 track, 10 slider units move the rows
        // by -100.
        if (slider.transform.localPosition.y + change >= -sliderAreaSize * 0.5f
            && slider.transform.localPosition.y + change <= sliderAreaSize * 0.5f)
        {// we want to move scroll !
            sliderWidget.SetLocalPosition(local.addToY(change));
            manager.InformManagedItems(new Vector3(0, -change * (size / sliderAreaSize), 0), false);
            lastDragSliderPosition = dl.touchInfo.position;
        }
        else
        {
            // Outside it the slider snaps to the nearer end and the rows stay put; the touch
            // reference is still updated, so the overshoot is dropped.
            if (slider.transform.localPosition.y < 0)
            {
                sliderWidget.SetLocalPosition(local.getWithY(-sliderAreaSize * 0.5f));
                lastDragSliderPosition = dl.touchInfo.position;
            }

            else
            {
                sliderWidget.SetLocalPosition(local.getWithY(sliderAreaSize * 0.5f));
                lastDragSliderPosition = dl.touchInfo.position;
            }
        }

        return true;
    }

    private bool onSliderDragEnded(DragListener dl)
    {
        return true;
    }
    #endregion

    // ### public functions  ends ###

    public void updateSlider()
    {
        // Fraction scrolled is totalDistanceDragged.y over content height minus viewport height:
        // 10 entries of 600 in a 1200 viewport give 4800, so 2400 dragged is 0.5. Mathf.Lerp
        // clamps the fraction to 0..1, and nothing happens without both a slider and a callback.
        float size = manager.countOfItems * manager.sizeOfItem;
        if (slider != null && sliderMove != null)
        {
            sliderWidget.bottomAnchor.offset = bottomAnchorSliderOffset;
            sliderWidget.topAnchor.offset = topAnchorSliderOffset;
            currentSliderPosition = manager.totalDistanceDragged.y / (size - manager.GetComponent<AnchoredWidget>().Height);
            sliderMove(Mathf.Lerp(0, 1, currentSliderPosition), slider);
        }
    }

    public void RevalidateVisbleElements()
    {
        manager.RevalidateData();
    }

    public int GetIndexOfData(DynamicScrollData data)
    {
        return manager.GetIndexOfData(data);
    }
	#region Touch handling

    public void MoveElements(Vector3 move)
    {
        // The sums hold the requested movement, before the manager clamps it.
        dragXDistanceSum += move.x;
        dragYDistanceSum += move.y;

        manager.InformManagedItems(move, false);        
        updateSlider();        
    }

    bool OnTouchBegan(TouchInfo ti)
	{
        // A new touch stops any auto-scroll at once.
        setAutoScrollValues(0, 0);
		return true;
	}
	

	bool OnDragStarted(DragListener dl)
	{
        // A disabled scroll still reports the drag as handled but ignores it.
        if (!enabled)
            return true;

        setAutoScrollValues(0, 0);

        manager.cleanOnStart();
        dragYDistanceSum = 0;
        dragXDistanceSum = 0;

        dragContentStartPosition = content.transform.GetComponent<AnchoredWidget>().transform.localPosition;
        dragStartPosition = dl.touchInfo.position;
        lastDragPosition = dl.touchInfo.startPosition;

        // The first step covers the travel from the touch start to the current position, scaled by
        // scrollPower but not clamped like later steps.
        float changeX = (dragStartPosition - lastDragPosition).x * scrollPower;
        float changeY = (dragStartPosition - lastDragPosition).y * scrollPower;

        MoveElements(new Vector3(changeX, changeY, 0));

        timeDragStarted = Time.time;
        lastDragTime = Time.time;
        dragEvents.Clear();
        // The first velocity sample uses the frame time as its duration, and like all samples adds
        // x and y together.
        dragEvents.Add(new DragEvent() { distance = changeX + changeY, dt = Time.deltaTime });

        if (this.onDragStart != null)
            this.onDragStart();

        return true;
	}
	
	bool OnDragMoved(DragListener dl)
	{        
        if (!enabled)
            return true;

        float directedChangeY;
        float directedChangeX;
        float dt;
        // Steps are measured from the previous drag position and scaled by scrollPower. Example:
        // with scrollPower 100 and sizeOfItem 150, a 2-unit finger move gives 200, clamped to 75
        // for the move but kept at 200 for velocity.
        directedChangeY = (dl.touchInfo.position - lastDragPosition).y * scrollPower;
        directedChangeX = (dl.touchInfo.position - lastDragPosition).x * scrollPower;
        dt = Time.time - lastDragTime;
        lastDragTime = Time.time;

        // Caps each step at half a row in either direction.
        dragYDistance = Mathf.Clamp(directedChangeY, -sizeOfItem * 0.5f, sizeOfItem * 0.5f);
        dragXDistance = Mathf.Clamp(directedChangeX, -sizeOfItem * 0.5f, sizeOfItem * 0.5f);

        lastDragPosition = dl.touchInfo.position;

        MoveElements(new Vector3(dragXDistance, dragYDistance, 0));
        dragEvents.Add(new DragEvent() { distance = directedChangeX + directedChangeY, dt = dt });
        
        return true;
	}

	float GetVelocity(float time)
	{
		float sum = 0;
		float sumdt = 0;
		// Walks back from the newest step, adding distances and times until at least time seconds
		// are covered, then returns their average. Example: newest steps of 30 in 0.1 s, 60 in 0.1
		// s and 90 in 0.15 s reach 0.35 s on the third, giving 180 / 0.35 ≈ 514.
		for (int i = dragEvents.Count-1; i >= 0; i--)
		{
			sum += dragEvents[i].distance;
			sumdt += dragEvents[i].dt;
			if (time <= sumdt)
				return sum/sumdt;
		}
		// With less recorded time than asked it averages all steps, and returns 0 when no time was
		// recorded.
		if (sumdt > 0)
			return sum/sumdt;
		else
			return 0;
	}


	bool OnDragEnded(DragListener dl)
	{
        // The last step is only recorded for velocity; the rows are not moved by it.
        float directedChangeY = (dl.touchInfo.position - lastDragPosition).y * scrollPower;
        float directedChangeX = (dl.touchInfo.position - lastDragPosition).x * scrollPower;

        float dt = Time.time - lastDragTime;
        dragEvents.Add(new DragEvent() { distance = directedChangeX + directedChangeY, dt = dt });
        float vel = GetVelocity(0.3f);
        // A non-zero endDragMovement takes priority and is animated back with its sign flipped
        // over speedOfBounceBack seconds; otherwise the rows coast by velocity times
        // autoScrollPower over speefOfDump seconds. The base manager always returns 0.
        if (manager.endDragMovement() != 0)
        {
            setAutoScrollValues(speedOfBounceBack, -manager.endDragMovement());
        }
        else
            setAutoScrollValues(speefOfDump, vel * autoScrollPower);

        if (this.onDragStop != null)
            this.onDragStop();
    
        return true;
	}

    public enum MovementAxis
    {
        AxisX,
        AxisY
    }
    #endregion

    #endregion
}
