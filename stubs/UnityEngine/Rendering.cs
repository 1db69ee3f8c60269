// Stand-in for the Unity engine: rendering types. They keep the values set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Textures, materials, meshes and renderers only keep the values set on them; PNG and JPEG
    /// headers give a loaded image its size, and renderers and mesh filters copy shared assets on
    /// first access, as Unity does.
    /// </summary>
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

    public class Texture : Object
    {
        internal int w = 4, h = 4;
        public int width { get { return w; } }
        public int height { get { return h; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        byte[] loaded;

        internal Texture2D() : this(4, 4) { }
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// format and mipmap are ignored here, unlike Unity, which builds the texture in that
        /// format with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        Color32[] Px { get { if (pixels == null || pixels.Length != w * h) pixels = new Color32[w * h]; return pixels; } }
        /// <summary>
        /// Empty: Unity uploads the pixels to the GPU, while this stub keeps them only in memory.
        /// </summary>
        public void Apply() { }
        /// <summary>Nothing is rendered here: the pixels read are transparent black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var px = Px;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < w && destY + y < h) px[(destY + y) * w + destX + x] = new Color32(0, 0, 0, 0);
            loaded = null;
        }

        /// <summary>Takes the size from a PNG or JPEG header and keeps the bytes (the pixels are not decoded). False and 8x8 for other data, as Unity.</summary>
        public bool LoadImage(byte[] data)
        {
            pixels = null;
            if (!ImageSize(data, out int iw, out int ih)) { w = h = 8; loaded = null; return false; }
            w = iw; h = ih; loaded = data;
            return true;
        }

        static bool ImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return width > 0 && height > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int marker = d[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = d[i + 5] << 8 | d[i + 6];
                    width = d[i + 7] << 8 | d[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }

        /// <summary>No JPEG encoder here: the image loaded, else the pixels as a PNG.</summary>
        public byte[] EncodeToJPG(int quality = 75)
        {
            if (loaded != null) return loaded;
            var raw = new MemoryStream();
            var px = Px;
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) { var p = px[y * w + x]; raw.Write(new[] { p.r, p.g, p.b, p.a }); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var ihdr = new byte[13];
            PutBigEndian(ihdr, 0, w); PutBigEndian(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void PutBigEndian(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; PutBigEndian(len, 0, data.Length); s.Write(len);
            var td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td);
            uint c = 0xFFFFFFFF;
            foreach (var b in td) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            var crc = new byte[4]; PutBigEndian(crc, 0, (int)~c); s.Write(crc);
        }
        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.pixels = pixels == null ? null : (Color32[])pixels.Clone();
            return t;
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        internal RenderTexture() : this(256, 256, 0) { }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; } = RenderTextureFormat.Default;
        /// <summary>The render target; nothing draws into it.</summary>
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            var rt = pool.FirstOrDefault(r => r.w == width && r.h == height && r.depth == depthBuffer && r.format == format && !r.destroyed);
            if (rt != null) { pool.Remove(rt); return rt; }
            return new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
        }
        /// <summary>
        /// Released textures stay in the pool for good; Unity frees ones left unused for a few
        /// frames.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !pool.Contains(temp)) pool.Add(temp); }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        internal Shader() { }
        /// <summary>The game's shaders are not here: every name gives a blank shader of that name (one per name).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out var s) || s.destroyed) shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
        /// <summary>
        /// Fixed at 2000 for every shader in this stub; Unity reads the queue the shader declares.
        /// </summary>
        public int renderQueue { get { return 2000; } }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        int queue = -1;

        internal Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; shader = source.shader; queue = source.queue; props = new Dictionary<string, object>(source.props); }

        public Shader shader { get; set; }
        /// <summary>-1 means the shader's queue, as in Unity.</summary>
        public int renderQueue { get { return queue >= 0 ? queue : shader != null ? shader.renderQueue : 2000; } set { queue = value; } }
        /// <summary>_Color; never set, it reads white (the usual shader default).</summary>
        public Color color { get { return props.TryGetValue("_Color", out var c) && c is Color cc ? cc : Color.white; } set { SetColor("_Color", value); } }
        /// <summary>_MainTex; the art is not here, so one never set reads as a blank placeholder texture.</summary>
        public Texture mainTexture { get { return GetTexture("_MainTex") ?? (mainTexture = new Texture2D { name = "blank" }); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string n, Color c) { props[n] = c; }
        public void SetFloat(string n, float v) { props[n] = v; }
        public float GetFloat(string n) { return props.TryGetValue(n, out var f) && f is float ff ? ff : 0f; }
        public void SetInt(string n, int v) { props[n] = (float)v; }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Texture GetTexture(string n) { return props.TryGetValue(n, out var t) ? t as Texture : null; }
        public void SetTextureScale(string n, Vector2 v) { props[n + "_ST"] = v; }

        internal override Object CloneAsset()
        {
            var m = (Material)base.CloneAsset();
            m.props = new Dictionary<string, object>(props);
            return m;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                var b = new Bounds(vertices[0], Vector3.zero);
                foreach (var v in vertices) b.Encapsulate(v);
                return b;
            }
        }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors32 = new Color32[0]; }
        /// <summary>Joins the meshes' vertices (moved by each transform when useMatrices), triangles and uvs.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // Unlike Unity, colors32 is not combined (this mesh keeps its old colors) and
            // subMeshIndex is ignored.
            var v = new List<Vector3>(); var t = new List<int>(); var u = new List<Vector2>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int off = v.Count;
                var verts = ci.mesh.vertices; var uvs = ci.mesh.uv;
                foreach (var p in verts) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                foreach (var i in ci.mesh.triangles) t.Add(i + off);
                for (int i = 0; i < verts.Length; i++) u.Add(i < uvs.Length ? uvs[i] : Vector2.zero);
            }
            vertices = v.ToArray(); triangles = t.ToArray(); uv = u.ToArray();
            subMeshCount = mergeSubMeshes ? 1 : Math.Max(1, combine.Length);
        }
        internal override Object CloneAsset()
        {
            var m = (Mesh)base.CloneAsset();
            m.vertices = (Vector3[])vertices.Clone(); m.triangles = (int[])triangles.Clone(); m.uv = (Vector2[])uv.Clone();
            return m;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        bool instanced;
        public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }
        /// <summary>Like Unity: the first read makes this filter's own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (shared == null) { shared = new Mesh(); instanced = true; }
                else if (!instanced) { shared = (Mesh)shared.CloneAsset(); shared.name += " Instance"; instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
        internal override void AfterClone() { instanced = false; }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;
        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = shared.Length == 0 ? new Material[1] : (Material[])shared.Clone(); shared[0] = value; instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }
        /// <summary>Like Unity: the first read makes this renderer's own copies of its materials (a blank one if it has none).</summary>
        public Material material
        {
            get { Instance(); return shared[0]; }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { sharedMaterials = value; instanced = true; }
        }
        void Instance()
        {
            if (shared.Length == 0) { shared = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" } }; instanced = true; }
            if (instanced) return;
            shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
        }
        internal override void AfterClone() { instanced = false; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        /// <summary>
        /// Unity removes the trail's points; this stub has none to remove.
        /// </summary>
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        /// <summary>The target texture's size, else the screen's.</summary>
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        /// <summary>Draws nothing.</summary>
        public void Render() { }
    }

    /// <summary>A portrait phone screen.</summary>
    public static class Screen
    {
        /// <summary>
        /// Fixed values; Unity reports the size of the actual display or window.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    /// <summary>Nothing is drawn: Blit does nothing.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Both draw nothing here; Unity draws them in the Scene view during gizmo callbacks.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Stored only: Unity drops that many mip levels from textures, while here no texture reads
        /// it.
        /// </summary>
        [Obsolete] public static int masterTextureLimit { get; set; }
    }

    /// <summary>No particles: a system emits from Play (or its creation, with playOnAwake) until Stop or, not looping,
    /// until its duration; it is alive until its particles' lifetime after that.</summary>
    public class ParticleSystem : Component
    {
        float? start;
        bool looping = true;
        public ParticleSystem() { if (playOnAwake) start = Time.time; }
        public bool playOnAwake { get; set; } = true;
        public float duration { get; set; } = 5f;
        [Obsolete] public float startLifetime { get; set; } = 5f;
        [Obsolete] public float startSize { get; set; } = 1f;
        [Obsolete] public bool enableEmission { get; set; } = true;
        /// <summary>Turned off while playing, the current cycle still ends.</summary>
        [Obsolete]
        public bool loop
        {
            get { return looping; }
            set
            {
                if (looping && !value && start != null && duration > 0) start = Time.time - (Time.time - start.Value) % duration;
                looping = value;
            }
        }
        public bool isPlaying { get { return start != null && (looping || Time.time - start.Value < duration); } }
#pragma warning disable 612, 618
        public bool IsAlive() { return start != null && (looping || Time.time - start.Value < duration + startLifetime); }
#pragma warning restore 612, 618
        public void Play() { start = Time.time; }
        public void Stop() { start = null; }
        /// <summary>
        /// Empty, as this stub has no particles; in Unity it removes the live ones.
        /// </summary>
        public void Clear() { }
        internal override void AfterClone() { start = playOnAwake ? Time.time : (float?)null; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Zero size at the transform's position; Unity gives the world-space box around the
        /// collider's shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>The box in world space (axis-aligned, rotation ignored).</summary>
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    /// <summary>No simulation here: ClearTransformMotion has nothing to clear.</summary>
    public class Cloth : Component
    {
        public void ClearTransformMotion() { }
    }
}
