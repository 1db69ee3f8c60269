// Stand-in for the Chui UI library: DragListener, drag events of one object and its children.
using System;
using UnityEngine;

namespace Chui
{
    /// <summary>
    /// Follows touches that begin on its object or on a child. A drag starts when the touch has moved
    /// more than dragThreshold (world units) from where it began; then every move is a drag move and the
    /// end of the touch ends the drag.
    /// </summary>
    public class DragListener : MonoBehaviour
    {
        [NonSerialized] public EventHandler<DragListener> onDragStarted = new EventHandler<DragListener>();
        [NonSerialized] public EventHandler<DragListener> onDragMoved = new EventHandler<DragListener>();
        [NonSerialized] public EventHandler<DragListener> onDragEnded = new EventHandler<DragListener>();

        public float dragThreshold = 0.5f;

        /// <summary>The touch being followed (the last one after it ends).</summary>
        [NonSerialized] public TouchInfo touchInfo;

        [NonSerialized] bool dragStarted;

        /// <summary>True from the start of a drag until its end has been handled (clicks at the
        /// end of that touch still see true).</summary>
        public bool IsDragStarted { get { return dragStarted; } }

        internal void Follow(TouchInfo touch)
        {
            touchInfo = touch;
            dragStarted = false;
        }

        /// <summary>Starts the drag when the touch is past the threshold; true when the start was handled.</summary>
        internal bool TryStart()
        {
            if (dragStarted || touchInfo == null || touchInfo.DistanceFromStart <= dragThreshold) return false;
            dragStarted = true;
            return onDragStarted.Invoke(this);
        }

        internal void Moved()
        {
            if (dragStarted) onDragMoved.Invoke(this);
        }

        internal void Ended()
        {
            if (!dragStarted) return;
            onDragEnded.Invoke(this);
            dragStarted = false;
        }
    }
}
