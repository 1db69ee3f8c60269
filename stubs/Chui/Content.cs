// Stand-in for the Chui UI library: Content (what a widget draws) and QuadContent (a textured quad).
using System;
using UnityEngine;

namespace Chui
{
    /// <summary>What a widget draws; the widget hands itself to UpdateContent when it changes.</summary>
    public class Content : MonoBehaviour
    {
        protected Widget widget;

        public virtual void UpdateContent(Widget widget)
        {
            this.widget = widget;
        }
    }

    /// <summary>
    /// A quad filling its widget's rectangle, drawn with `material`; vertex colour is the widget colour
    /// times `color`; uFlip / vFlip mirror the texture coordinates.
    /// </summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class QuadContent : Content
    {
        [SerializeField] Material quadMaterial;
        [SerializeField] Color quadColor = Color.white;
        [SerializeField] bool flipU;
        [SerializeField] bool flipV;

        /// <summary>The material drawn (the renderer's shared material until one is set); setting it puts
        /// it on the renderer as its shared material.</summary>
        public Material material
        {
            get
            {
                if (quadMaterial != null) return quadMaterial;
                var r = GetComponent<MeshRenderer>();
                return r != null ? r.sharedMaterial : null;
            }
            set
            {
                quadMaterial = value;
                var r = GetComponent<MeshRenderer>();
                if (r != null) r.sharedMaterial = value;
            }
        }

        public Color color { get { return quadColor; } set { quadColor = value; Revalidate(); } }
        public bool uFlip { get { return flipU; } set { flipU = value; Revalidate(); } }
        public bool vFlip { get { return flipV; } set { flipV = value; Revalidate(); } }

        /// <summary>Rebuilds the quad for the widget on this object.</summary>
        public void Revalidate()
        {
            UpdateContent(widget != null ? widget : GetComponent<Widget>());
        }

        public override void UpdateContent(Widget widget)
        {
            base.UpdateContent(widget);
            if (widget == null) return;
            var filter = GetComponent<MeshFilter>();
            if (filter == null) return;
            Mesh mesh = filter.sharedMesh;
            if (mesh == null) filter.sharedMesh = mesh = new Mesh();

            Rect r = widget.LocalRect;
            float u0 = flipU ? 1f : 0f, u1 = 1f - u0, v0 = flipV ? 1f : 0f, v1 = 1f - v0;
            Color32 c = widget.color * quadColor;
            mesh.Clear();
            mesh.vertices = new[] {
                new Vector3(r.xMin, r.yMin, 0f), new Vector3(r.xMin, r.yMax, 0f),
                new Vector3(r.xMax, r.yMax, 0f), new Vector3(r.xMax, r.yMin, 0f) };
            mesh.uv = new[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
            mesh.colors32 = new[] { c, c, c, c };
            mesh.triangles = new[] { 0, 1, 2, 2, 3, 0 };
        }
    }
}
