// Stand-in for the Chui UI library: TextContent, a text mesh laid out in rows of glyph quads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Chui
{
    /// <summary>
    /// Lays `text` out in rows (one per line of the text, each centred, the block centred on the
    /// object), one quad per glyph, and writes them into the MeshFilter's mesh with one submesh per
    /// glyph material (the mesh holds their triangles one submesh after another). The font is Chui's built-in one: every visible character is a glyph of one
    /// line height, 0.6 wide, on a shared font material; spaces advance without a glyph.
    /// Setting `text` rebuilds at once; other changes are built at the end of the frame or by UpdateChanges(true).
    /// Subclasses may replace PrepareSubmeshes and BuildGeometry.
    /// </summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class TextContent : Content
    {
        public class Glyph
        {
            public Material material;
            /// <summary>Texture coordinates of the glyph.</summary>
            public Rect uv;
            /// <summary>Shape in font units: x from the pen position, y from the top of the line (down is negative).</summary>
            public Rect geom;
            public float advance;
        }

        public class LetterInfo
        {
            public char character;
            public Glyph glyph;
            public float x, y, scale;
        }

        public class Row
        {
            public List<LetterInfo> letters = new List<LetterInfo>();
            public float width;
        }

        public class SubmeshData
        {
            public int index;
            public Material material;
            public int numCharacters;
            public int[] indices;
            public int currentIndex;

            public override string ToString()
            {
                return "[SubmeshData " + index + " " + (material == null ? "null" : material.name) + " chars " + numCharacters + "]";
            }
        }

        public class FontInfo
        {
            public float lineHeight = 1f;
            public float skew;
            public float spaceAdvance = 0.4f;
            public float glyphWidth = 0.6f;
            public Material material;
        }

        static FontInfo builtInFont;

        static FontInfo BuiltInFont
        {
            get
            {
                if (builtInFont == null || builtInFont.material == null)
                {
                    builtInFont = new FontInfo();
                    builtInFont.material = new Material(Shader.Find("Custom/Colored Outline"));
                    builtInFont.material.name = "Chui built-in font";
                }
                return builtInFont;
            }
        }

        [SerializeField] string textValue = "";
        [SerializeField] float size = 1f;
        [SerializeField] float spacing = 1f;

        [NonSerialized] protected FontInfo fontInfo = new FontInfo();
        [NonSerialized] protected List<Row> rows = new List<Row>();
        [NonSerialized] protected Dictionary<Material, SubmeshData> submeshesData = new Dictionary<Material, SubmeshData>();
        [NonSerialized] protected int numVertices;
        [NonSerialized] protected Vector3[] vertices = new Vector3[0];
        [NonSerialized] protected Vector2[] uvs = new Vector2[0];
        [NonSerialized] protected Color32[] colors = new Color32[0];
        [NonSerialized] bool dirty = true;

        public string text
        {
            get { return textValue; }
            set
            {
                textValue = value ?? "";
                dirty = true;
                UpdateChanges(false);
            }
        }

        /// <summary>Height of one line in the object's units.</summary>
        public float fontSize { get { return size; } set { size = value; dirty = true; } }

        /// <summary>Distance between rows, in lines.</summary>
        public float lineSpacing { get { return spacing; } set { spacing = value; dirty = true; } }

        /// <summary>Builds the first mesh, and applies size or spacing changes, at the end of the frame.</summary>
        protected void LateUpdate()
        {
            UpdateChanges(false);
        }

        /// <summary>Rebuilds the mesh when something changed since the last build, or always when forced.</summary>
        protected void UpdateChanges(bool force)
        {
            if (!dirty && !force) return;
            dirty = false;
            fontInfo = BuiltInFont;
            var filter = GetComponent<MeshFilter>();
            if (filter == null) return;
            if (filter.sharedMesh == null) filter.sharedMesh = new Mesh();
            LayoutRows();
            PrepareSubmeshes();
            BuildGeometry();
            Mesh mesh = filter.sharedMesh;
            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.colors32 = colors;
            mesh.subMeshCount = submeshesData.Count;
            var triangles = new List<int>();
            foreach (var sd in submeshesData.Values.OrderBy(d => d.index)) triangles.AddRange(sd.indices);
            mesh.triangles = triangles.ToArray();
        }

        void LayoutRows()
        {
            rows.Clear();
            float scale = size / fontInfo.lineHeight;
            foreach (string line in textValue.Replace("\r", "").Split('\n'))
            {
                var row = new Row();
                float x = 0f;
                foreach (char ch in line)
                {
                    var li = new LetterInfo { character = ch, scale = scale };
                    if (!char.IsWhiteSpace(ch))
                        li.glyph = new Glyph {
                            material = fontInfo.material,
                            uv = new Rect(0f, 0f, 1f, 1f),
                            geom = new Rect(0f, -fontInfo.lineHeight, fontInfo.glyphWidth, fontInfo.lineHeight),
                            advance = fontInfo.glyphWidth };
                    li.x = x;
                    x += (li.glyph != null ? li.glyph.advance : fontInfo.spaceAdvance) * scale;
                    row.letters.Add(li);
                }
                row.width = x;
                rows.Add(row);
            }
            float step = fontInfo.lineHeight * scale * spacing;
            float blockHeight = (rows.Count - 1) * step + fontInfo.lineHeight * scale;
            for (int r = 0; r < rows.Count; r++)
            {
                float y = blockHeight * 0.5f - r * step;
                foreach (var li in rows[r].letters)
                {
                    li.x -= rows[r].width * 0.5f;
                    li.y = y;
                }
            }
        }

        /// <summary>One submesh per glyph material, in first-seen order; sizes the vertex arrays.</summary>
        protected virtual void PrepareSubmeshes()
        {
            submeshesData.Clear();
            foreach (var row in rows)
                foreach (var li in row.letters)
                {
                    if (li.glyph == null) continue;
                    SubmeshData sd;
                    if (!submeshesData.TryGetValue(li.glyph.material, out sd))
                    {
                        sd = new SubmeshData { index = submeshesData.Count, material = li.glyph.material };
                        submeshesData[li.glyph.material] = sd;
                    }
                    sd.numCharacters++;
                }
            var mats = new Material[submeshesData.Count];
            numVertices = 0;
            foreach (var sd in submeshesData.Values)
            {
                sd.indices = new int[sd.numCharacters * 6];
                numVertices += sd.numCharacters * 4;
                mats[sd.index] = sd.material;
            }
            GetComponent<MeshFilter>().sharedMesh.subMeshCount = submeshesData.Count;
            GetComponent<MeshRenderer>().materials = mats;
            vertices = new Vector3[numVertices];
            uvs = new Vector2[numVertices];
            colors = new Color32[numVertices];
        }

        /// <summary>Writes one white quad per glyph into the vertex arrays and the submesh indices.</summary>
        protected virtual void BuildGeometry()
        {
            int v = 0;
            foreach (var row in rows)
                foreach (var li in row.letters)
                {
                    var g = li.glyph;
                    if (g == null) continue;
                    var sd = submeshesData[g.material];
                    if (sd.currentIndex + 5 > sd.indices.Length) return;
                    foreach (int k in new[] { 0, 1, 2, 2, 3, 0 }) sd.indices[sd.currentIndex++] = v + k;
                    float top = li.y + g.geom.yMax * li.scale, bottom = li.y + g.geom.yMin * li.scale;
                    float skew = fontInfo.skew * li.scale;
                    uvs[v] = new Vector2(g.uv.xMin, g.uv.yMin);
                    vertices[v++] = new Vector3(li.x + g.geom.xMin * li.scale, top, 0f);
                    uvs[v] = new Vector2(g.uv.xMax, g.uv.yMin);
                    vertices[v++] = new Vector3(li.x + g.geom.xMax * li.scale, top, 0f);
                    uvs[v] = new Vector2(g.uv.xMax, g.uv.yMax);
                    vertices[v++] = new Vector3(li.x + g.geom.xMax * li.scale + skew, bottom, 0f);
                    uvs[v] = new Vector2(g.uv.xMin, g.uv.yMax);
                    vertices[v++] = new Vector3(li.x + g.geom.xMin * li.scale + skew, bottom, 0f);
                    for (int k = 1; k <= 4; k++) colors[v - k] = new Color32(255, 255, 255, 255);
                }
        }
    }
}
