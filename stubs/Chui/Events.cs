// Stand-in for the Chui UI library: touch events (EventHandler<T>, TouchInfo, EventHandlers, Util).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Chui
{
    /// <summary>
    /// An ordered list of handlers. Invoke calls every handler in order; the event counts as handled
    /// when any handler returns true, and a handled touch event does not go on to the parents' handlers.
    /// </summary>
    public class EventHandler<T>
    {
        public delegate bool EventHandlerDelegate(T info);

        readonly List<EventHandlerDelegate> handlers = new List<EventHandlerDelegate>();

        /// <summary>Replaces all handlers with this one.</summary>
        public void Set(EventHandlerDelegate handler)
        {
            handlers.Clear();
            Add(handler);
        }

        public void Add(EventHandlerDelegate handler)
        {
            if (handler != null) handlers.Add(handler);
        }

        public void Clear()
        {
            handlers.Clear();
        }

        public int Count { get { return handlers.Count; } }

        /// <summary>Calls every handler in order (a handler added or cleared meanwhile takes effect next time);
        /// true when any of them handled the event.</summary>
        public bool Invoke(T info)
        {
            bool handled = false;
            foreach (var h in handlers.ToArray())
                handled |= h(info);
            return handled;
        }
    }

    /// <summary>One touch: where it is now and where it started, in world space.</summary>
    public class TouchInfo
    {
        public Vector3 position;
        public Vector3 startPosition;
        public float pressure = 1f;

        public TouchInfo(Vector3 start)
        {
            position = startPosition = start;
        }

        public float DistanceFromStart { get { return (position - startPosition).magnitude; } }
    }

    /// <summary>The touch events of one object; Chui.Touch calls them.</summary>
    public class EventHandlers : MonoBehaviour
    {
        [NonSerialized] public EventHandler<TouchInfo> onTouchBegan = new EventHandler<TouchInfo>();
        [NonSerialized] public EventHandler<TouchInfo> onPressed = new EventHandler<TouchInfo>();
        [NonSerialized] public EventHandler<TouchInfo> onTouchMoved = new EventHandler<TouchInfo>();
        [NonSerialized] public EventHandler<TouchInfo> onTouchEnded = new EventHandler<TouchInfo>();
        [NonSerialized] public EventHandler<TouchInfo> onClicked = new EventHandler<TouchInfo>();
    }

    public static class Util
    {
        /// <summary>The object's EventHandlers, added on first use.</summary>
        public static EventHandlers GetEventHandlers(GameObject go)
        {
            var h = go.GetComponent<EventHandlers>();
            return h != null ? h : go.AddComponent<EventHandlers>();
        }

        /// <summary>The object's DragListener, added on first use.</summary>
        public static DragListener GetDragListener(GameObject go)
        {
            var d = go.GetComponent<DragListener>();
            return d != null ? d : go.AddComponent<DragListener>();
        }
    }
}

/// <summary>Chui's GameObject extension, reached without `using Chui`.</summary>
public static class ChuiGameObjectExtensions
{
    public static Chui.EventHandlers GetEventHandlers(this GameObject go)
    {
        return Chui.Util.GetEventHandlers(go);
    }
}
