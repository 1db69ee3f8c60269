// Stand-in for the Chui UI library: Widget and AnchoredWidget, rectangles laid out in their parent.
using System;
using UnityEngine;

namespace Chui
{
    /// <summary>
    /// A rectangle of Width x Height around its transform's local position; pivot (0..1 on each axis)
    /// says where in the rectangle that position lies. Revalidate lays it out and redraws the Content
    /// components on its object. Widgets revalidate once when they start, unless static.
    /// </summary>
    public class Widget : MonoBehaviour
    {
        [SerializeField] protected float width;
        [SerializeField] protected float height;
        [SerializeField] protected float depth;
        [SerializeField] protected Color widgetColor = Color.white;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>A static widget is not revalidated on its own; only explicit Revalidate calls lay it out.</summary>
        public bool isStatic;

        [NonSerialized] bool changed;
        [NonSerialized] int changeAge;

        // A prefab's widget has its size from the start (laid out in the editor), so a read before its first layout lays it out.
        public float Width { get { Settle(); return width; } set { Resize(value, float.NaN); } }
        public float Height { get { Settle(); return height; } set { Resize(float.NaN, value); } }
        public float Depth { get { return depth; } set { depth = value; MarkChanged(); } }

        /// <summary>Multiplies the colour of the contents.</summary>
        public Color color
        {
            get { return widgetColor; }
            set { widgetColor = value; UpdateContents(); MarkChanged(); }
        }

        /// <summary>True after the size, position or colour changed, until the frame after the change has been updated.</summary>
        public bool HasChanged { get { return changed; } }

        protected void MarkChanged()
        {
            changed = true;
            changeAge = 0;
        }

        protected void Start()
        {
            if (!isStatic) Revalidate();
        }

        protected void LateUpdate()
        {
            if (changed && ++changeAge > 1) changed = false;
        }

        public Vector3 GetLocalPosition()
        {
            return transform.localPosition;
        }

        public virtual void SetLocalPosition(Vector3 position)
        {
            transform.localPosition = position;
            MarkChanged();
        }

        public void SetWorldPosition(Vector3 position)
        {
            Transform parent = transform.parent;
            SetLocalPosition(parent == null ? position : parent.InverseTransformPoint(position));
        }

        /// <summary>Sets the size; NaN keeps that side as it is.</summary>
        protected virtual void Resize(float w, float h)
        {
            if (!float.IsNaN(w)) width = w;
            if (!float.IsNaN(h)) height = h;
            Changed();
        }

        /// <summary>Lays out this widget and redraws its contents.</summary>
        public virtual void Revalidate()
        {
            Layout();
            Changed();
        }

        /// <summary>Revalidates this widget and then every widget below it, parents first.</summary>
        public void RevalidateHierarchy()
        {
            Revalidate();
            foreach (Transform child in transform)
                foreach (var w in child.GetComponents<Widget>())
                    w.RevalidateHierarchy();
        }

        protected virtual void Layout() { }
        internal virtual void Settle() { }

        protected virtual void Changed()
        {
            UpdateContents();
            MarkChanged();
        }

        void UpdateContents()
        {
            foreach (var c in GetComponents<Content>()) c.UpdateContent(this);
        }

        /// <summary>This widget's rectangle in its own local space: x, y of the lower left corner, width, height.</summary>
        internal Rect LocalRect
        {
            get { return new Rect(-width * pivot.x, -height * pivot.y, width, height); }
        }
    }

    /// <summary>One edge of an AnchoredWidget: at `relative` (0..1) across the target's extent plus `offset`.</summary>
    [Serializable]
    public struct Anchor
    {
        public float relative;
        public float offset;
        /// <summary>The widget to anchor to; null means the parent widget (or the screen).</summary>
        public Widget target;

        public Anchor(float relative)
        {
            this.relative = relative;
            offset = 0f;
            target = null;
        }
    }

    /// <summary>
    /// A widget whose edges follow anchors on its parent widget (or on the screen when it has none).
    /// Setting its position or size moves the anchor offsets, so a later Revalidate keeps them.
    /// With fixedAspect above zero the rectangle shrinks to that width/height ratio around the pivot.
    /// When isColliderEnabled it keeps a BoxCollider (resized to it when isColliderAutoResizeEnabled).
    /// </summary>
    public class AnchoredWidget : Widget
    {
        public Anchor leftAnchor = new Anchor(0f);
        public Anchor rightAnchor = new Anchor(1f);
        public Anchor bottomAnchor = new Anchor(0f);
        public Anchor topAnchor = new Anchor(1f);
        public float fixedAspect;
        [SerializeField] bool colliderEnabled = true;
        public bool isColliderAutoResizeEnabled = true;
        [NonSerialized] bool laidOut;

        /// <summary>Screen size used for widgets without a parent widget.</summary>
        static Vector2 ScreenSize
        {
            get { return new Vector2(Screen.width, Screen.height); }
        }

        public bool isColliderEnabled
        {
            get { return colliderEnabled; }
            set { colliderEnabled = value; UpdateCollider(); }
        }

        public override void SetLocalPosition(Vector3 position)
        {
            EnsureLaidOut();
            FitAnchors(position, width, height);
            base.SetLocalPosition(position);
        }

        protected override void Resize(float w, float h)
        {
            EnsureLaidOut();
            if (float.IsNaN(w)) w = width;
            if (float.IsNaN(h)) h = height;
            FitAnchors(transform.localPosition, w, h);
            base.Resize(w, h);
        }

        internal override void Settle() { EnsureLaidOut(); }

        void EnsureLaidOut()
        {
            if (!laidOut) Layout();
        }

        /// <summary>Sets the anchor offsets so that the anchors give this rectangle.</summary>
        void FitAnchors(Vector3 position, float w, float h)
        {
            Rect area = ParentArea(null);
            float left = position.x - w * pivot.x, bottom = position.y - h * pivot.y;
            leftAnchor.offset = left - Edge(leftAnchor, area, true, false);
            rightAnchor.offset = left + w - Edge(rightAnchor, area, true, false);
            bottomAnchor.offset = bottom - Edge(bottomAnchor, area, false, false);
            topAnchor.offset = bottom + h - Edge(topAnchor, area, false, false);
        }

        protected override void Layout()
        {
            Rect area = ParentArea(null);
            float left = Edge(leftAnchor, area, true, true), right = Edge(rightAnchor, area, true, true);
            float bottom = Edge(bottomAnchor, area, false, true), top = Edge(topAnchor, area, false, true);
            float w = right - left, h = top - bottom;
            if (fixedAspect > 0f && w > 0f && h > 0f)
            {
                if (w / h > fixedAspect)
                {
                    float nw = h * fixedAspect;
                    left += (w - nw) * pivot.x;
                    w = nw;
                }
                else
                {
                    float nh = w / fixedAspect;
                    bottom += (h - nh) * pivot.y;
                    h = nh;
                }
            }
            width = w;
            height = h;
            laidOut = true;
            Vector3 p = transform.localPosition;
            transform.localPosition = new Vector3(left + w * pivot.x, bottom + h * pivot.y, p.z);
        }

        protected override void Changed()
        {
            base.Changed();
            UpdateCollider();
        }

        float Edge(Anchor a, Rect parentArea, bool horizontal, bool withOffset)
        {
            Rect r = a.target == null ? parentArea : ParentArea(a.target);
            float edge = horizontal ? r.xMin + a.relative * r.width : r.yMin + a.relative * r.height;
            return withOffset ? edge + a.offset : edge;
        }

        /// <summary>The rectangle of the given widget (or of the parent widget / the screen when null) in the parent's space.</summary>
        Rect ParentArea(Widget target)
        {
            Transform parent = transform.parent;
            if (target == null)
            {
                Widget pw = parent == null ? null : parent.GetComponent<Widget>();
                if (pw is AnchoredWidget) ((AnchoredWidget)pw).EnsureLaidOut();
                if (pw != null) return pw.LocalRect;
                Vector2 s = ScreenSize;
                return new Rect(-s.x * 0.5f, -s.y * 0.5f, s.x, s.y);
            }
            if (target is AnchoredWidget && target != this) ((AnchoredWidget)target).EnsureLaidOut();
            Rect local = target.LocalRect;
            Vector3 a = target.transform.TransformPoint(new Vector3(local.xMin, local.yMin, 0f));
            Vector3 b = target.transform.TransformPoint(new Vector3(local.xMax, local.yMax, 0f));
            if (parent != null)
            {
                a = parent.InverseTransformPoint(a);
                b = parent.InverseTransformPoint(b);
            }
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }

        void UpdateCollider()
        {
            var box = GetComponent<BoxCollider>();
            if (!colliderEnabled)
            {
                if (box != null) box.enabled = false;
                return;
            }
            if (box == null) box = gameObject.AddComponent<BoxCollider>();
            box.enabled = true;
            if (isColliderAutoResizeEnabled)
            {
                box.size = new Vector3(width, height, depth);
                box.center = new Vector3((0.5f - pivot.x) * width, (0.5f - pivot.y) * height, 0f);
            }
        }
    }
}
