// Stand-in for the Chui UI library: touch dispatch, how the host and tests deliver a player's touch.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Chui
{
    /// <summary>
    /// Delivers one touch at a time to GameObjects, as Chui does after its raycast.
    /// Rules:
    /// - A touch that begins on an inactive object, or on one whose collider is disabled, is ignored.
    /// - Touch events go to the object the touch began on: Begin calls onTouchBegan then onPressed,
    ///   Move calls onTouchMoved, End calls onTouchEnded and then, when the touch ends on the object it
    ///   began on, onClicked and a Button's click listener. Each event is offered to the object first
    ///   and then to its parents, until one object's handlers handle it (any handler returns true).
    ///   A disabled Button on the way swallows the click.
    /// - DragListeners on the object and its parents follow the touch: each starts its drag once the
    ///   touch has moved past its dragThreshold (the nearest first; a handled drag start keeps outer
    ///   listeners from starting), gets every later move, and ends its drag after the click.
    /// </summary>
    public static class Touch
    {
        static TouchInfo current;
        static GameObject target;
        static readonly List<DragListener> listeners = new List<DragListener>();
        static bool dragClaimed;

        /// <summary>A tap at the object's position: Begin then End.</summary>
        public static void Click(GameObject go)
        {
            if (go == null) return;
            Vector3 pos = go.transform.position;
            if (!Begin(go, pos)) return;
            End(go, pos);
        }

        /// <summary>Puts a finger down on the object; false when the touch is ignored.</summary>
        public static bool Begin(GameObject go, Vector3 pos)
        {
            if (current != null) End(null, current.position);
            if (!Accepts(go)) return false;
            current = new TouchInfo(pos);
            target = go;
            dragClaimed = false;
            listeners.Clear();
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (var dl in t.GetComponents<DragListener>())
                {
                    dl.Follow(current);
                    listeners.Add(dl);
                }
            Bubble(go, h => h.onTouchBegan, current);
            Bubble(go, h => h.onPressed, current);
            return true;
        }

        /// <summary>Moves the finger to pos (world space); go is the object now under it.</summary>
        public static void Move(GameObject go, Vector3 pos)
        {
            if (current == null) return;
            current.position = pos;
            if (target != null && target.activeInHierarchy) Bubble(target, h => h.onTouchMoved, current);
            foreach (var dl in listeners.ToArray())
            {
                if (dl == null) continue;
                if (dl.IsDragStarted) dl.Moved();
                else if (!dragClaimed && dl.isActiveAndEnabled && dl.TryStart()) dragClaimed = true;
            }
        }

        /// <summary>Lifts the finger at pos over go; a click when go is the object the touch began on.</summary>
        public static void End(GameObject go, Vector3 pos)
        {
            if (current == null) return;
            current.position = pos;
            var began = target;
            var touch = current;
            var following = listeners.ToArray();
            current = null;
            target = null;
            listeners.Clear();
            if (began != null && began.activeInHierarchy)
            {
                Bubble(began, h => h.onTouchEnded, touch);
                if (go == began && began.activeInHierarchy) ClickAt(began, touch);
            }
            foreach (var dl in following)
                if (dl != null) dl.Ended();
        }

        static bool Accepts(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var col = go.GetComponent<Collider>();
            return col == null || col.enabled;
        }

        static void Bubble(GameObject go, Func<EventHandlers, EventHandler<TouchInfo>> ev, TouchInfo touch)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var h = t.GetComponent<EventHandlers>();
                if (h != null && ev(h).Invoke(touch)) return;
            }
        }

        static void ClickAt(GameObject go, TouchInfo touch)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var button = t.GetComponent<Button>();
                if (button != null && button.isDisabled) return;
                var h = t.GetComponent<EventHandlers>();
                if (h != null && h.onClicked.Invoke(touch)) return;
                if (button != null)
                {
                    button.Click(touch);
                    return;
                }
            }
        }
    }
}
