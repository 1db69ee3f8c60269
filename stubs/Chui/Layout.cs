// Stand-in for the Chui UI library: Injector, PrefabInjector, PackLayout, Scroll, Root, KeyboardInput.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Chui
{
    /// <summary>
    /// Injects an instance of `prefab` as its child when it wakes (or on Revalidate while there is none).
    /// Without a prefab the instance is an empty child object standing in for it.
    /// </summary>
    public class Injector : MonoBehaviour
    {
        public GameObject prefab;
        [NonSerialized] GameObject instance;

        /// <summary>The injected object, or null before injection.</summary>
        public GameObject Instance { get { return instance; } }

        protected void Awake()
        {
            Inject();
        }

        /// <summary>Injects the instance if there is none, then revalidates its widgets.</summary>
        public void Revalidate()
        {
            Inject();
            foreach (var w in instance.GetComponents<Widget>()) w.RevalidateHierarchy();
        }

        public T GetInstanceComponent<T>()
        {
            return instance == null ? default(T) : instance.GetComponent<T>();
        }

        void Inject()
        {
            if (instance != null) return;
            if (prefab != null)
            {
                instance = (GameObject)Instantiate(prefab, transform, false);
                instance.name = prefab.name;
            }
            else
            {
                instance = new GameObject(name + " instance");
                instance.transform.SetParent(transform, false);
            }
            instance.SetActive(true);
        }
    }

    /// <summary>An Injector that is used only as the parent of its injected prefab.</summary>
    public class PrefabInjector : Injector
    {
    }

    /// <summary>Stacks its active child widgets from its origin downwards, `spacing` apart, keeping their x and z.</summary>
    public class PackLayout : MonoBehaviour
    {
        public float spacing;

        public void Revalidate()
        {
            float cursor = 0f;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                var w = child.GetComponent<Widget>();
                if (w == null) continue;
                w.Revalidate();
                Vector3 p = w.GetLocalPosition();
                w.SetLocalPosition(new Vector3(p.x, cursor - w.Height * (1f - w.pivot.y), p.z));
                cursor -= w.Height + spacing;
            }
        }
    }

    /// <summary>A vertical scroll view: drags on it (or its children) move `content` up and down.</summary>
    public class Scroll : MonoBehaviour
    {
        public Widget content;
        [NonSerialized] DragListener drag;
        [NonSerialized] Vector3 lastTouch;
        [NonSerialized] bool following;

        protected void Start()
        {
            drag = Util.GetDragListener(gameObject);
            drag.onDragStarted.Add(dl => { lastTouch = dl.touchInfo.position; following = true; return true; });
            drag.onDragMoved.Add(OnDragMoved);
            drag.onDragEnded.Add(dl => { following = false; return true; });
        }

        bool OnDragMoved(DragListener dl)
        {
            if (!following || content == null) return false;
            Vector3 now = dl.touchInfo.position, before = lastTouch;
            lastTouch = now;
            Transform space = content.transform.parent;
            Vector3 delta = space == null ? now - before : space.InverseTransformPoint(now) - space.InverseTransformPoint(before);
            Vector3 p = content.GetLocalPosition();
            content.SetLocalPosition(new Vector3(p.x, p.y + delta.y, p.z));
            return true;
        }

        /// <summary>Moves the content to the position (in its parent's space); stopDrag makes a drag in
        /// progress stop moving the content.</summary>
        public void SetLocalScrollPosition(Vector3 position, bool stopDrag)
        {
            if (stopDrag) following = false;
            if (content != null) content.SetLocalPosition(position);
        }
    }

    /// <summary>The UI root; its slave cameras draw the UI.</summary>
    public class Root : MonoBehaviour
    {
        public List<Camera> slaveCameras = new List<Camera>();
    }

    /// <summary>
    /// On-screen keyboard for the TextContent on its object. Open() shows the keyboard (IsOpen);
    /// what is typed goes through `text` into the TextContent, and Submit() closes the keyboard.
    /// </summary>
    public class KeyboardInput : MonoBehaviour
    {
        [NonSerialized] bool open;

        public bool IsOpen { get { return open; } }

        public string text
        {
            get { var tc = GetComponent<TextContent>(); return tc == null ? "" : tc.text; }
            set { var tc = GetComponent<TextContent>(); if (tc != null) tc.text = value; }
        }

        public void Open()
        {
            open = true;
            Debug.Log("KeyboardInput: keyboard opened on " + name);
        }

        /// <summary>The keyboard's done key: the keyboard goes away, the text stays.</summary>
        public void Submit()
        {
            open = false;
        }
    }
}
