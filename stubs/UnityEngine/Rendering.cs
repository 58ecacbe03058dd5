// A plain stand-in for the Unity 4 engine, with no renderer, sound or physics engine:
// meshes, materials, textures, cameras and lights keep their data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Mesh setters copy arrays in and out and raise version when vertices, triangles or Clear
    /// change the geometry, which MeshCollider compares to decide when to rebuild its world
    /// vertices; MeshFilter.mesh and Renderer.material swap in a private copy on first use;
    /// Texture2D flips rows between its bottom-first pixels and the top-first PNG data.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Vector4[] tans = new Vector4[0];
        Color32[] cols = new Color32[0];
        int[] tris = new int[0];
        internal int version;
        public Bounds bounds;

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); version++; } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { tans = (Vector4[])value.Clone(); } }
        public Color32[] colors32 { get { return (Color32[])cols.Clone(); } set { cols = (Color32[])value.Clone(); } }
        public int[] triangles
        {
            get { return (int[])tris.Clone(); }
            set { tris = (int[])value.Clone(); version++; RecalculateBounds(); }
        }
        public int vertexCount { get { return verts.Length; } }
        /// <summary>
        /// There is always one submesh here, and GetTriangles ignores its index and gives every
        /// triangle, unlike Unity, which keeps a separate index list per submesh.
        /// </summary>
        public int subMeshCount { get { return 1; } }
        public int[] GetTriangles(int submesh) { return triangles; }

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0];
            tans = new Vector4[0]; cols = new Color32[0]; tris = new int[0];
            version++;
            bounds = new Bounds();
        }
        public void MarkDynamic() { }
        public void Optimize() { }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        // Area-weighted face normals summed at each vertex.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
                n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> u = new List<Vector2>();
            List<int> t = new List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                int offset = v.Count;
                Vector3[] cv = c.mesh.verts;
                foreach (Vector3 p in cv) v.Add(c.transform.MultiplyPoint3x4(p));
                for (int i = 0; i < cv.Length; i++)
                {
                    n.Add(i < c.mesh.norms.Length ? c.transform.MultiplyVector(c.mesh.norms[i]).normalized : Vector3.zero);
                    u.Add(i < c.mesh.uvs.Length ? c.mesh.uvs[i] : Vector2.zero);
                }
                foreach (int i in c.mesh.tris) t.Add(i + offset);
            }
            // Tangents and colors are left as they were rather than combined, unlike Unity, which
            // merges them too.
            verts = v.ToArray(); norms = n.ToArray(); uvs = u.ToArray();
            triangles = t.ToArray();
        }

        internal override Object Copy()
        {
            Mesh m = (Mesh)base.Copy();
            m.destroyed = false;
            return m;
        }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        bool own;
        public Mesh sharedMesh { get { return shared; } set { shared = value; own = false; } }
        // The object's own copy, made on first use, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!own)
                {
                    shared = shared == null ? new Mesh() : (Mesh)shared.Copy();
                    own = true;
                }
                return shared;
            }
            set { shared = value; own = true; }
        }
        internal override Component CloneFor()
        {
            MeshFilter f = (MeshFilter)base.CloneFor();
            f.own = false;
            return f;
        }
    }

    public class Renderer : Component
    {
        Material shared;
        bool own;
        public bool enabled = true;
        public Material sharedMaterial { get { return shared; } set { shared = value; own = false; } }
        public Material material
        {
            get
            {
                if (!own)
                {
                    // The copy keeps the source's name, unlike Unity, which appends " (Instance)"
                    // to it.
                    shared = shared == null ? new Material((Shader)null) : new Material(shared);
                    own = true;
                }
                return shared;
            }
            set { shared = value; own = true; }
        }
        public Material[] sharedMaterials { get { return shared == null ? new Material[0] : new[] { shared }; } }

        // The world box of the object's mesh.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh m = f == null ? null : f.sharedMesh;
                if (m == null || m.vertexCount == 0) return new Bounds(transform.position, Vector3.zero);
                Matrix4x4 w = transform.localToWorldMatrix;
                Vector3 mn = m.bounds.min, mx = m.bounds.max;
                Bounds b = new Bounds(w.MultiplyPoint3x4(mn), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    b.Encapsulate(w.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z)));
                }
                return b;
            }
        }
        internal override Component CloneFor()
        {
            Renderer r = (Renderer)base.CloneFor();
            r.own = false;
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader, cached per name, unlike Unity, where a shader that cannot
            // be found gives null.
            if (!Found.TryGetValue(name, out s)) Found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            props = new Dictionary<string, object>(source.props);
        }

        T Get<T>(string key, T fallback)
        {
            object v;
            return props.TryGetValue(key, out v) ? (T)v : fallback;
        }
        public Color color { get { return Get("_Color", Color.white); } set { props["_Color"] = value; } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { props["_MainTex"] = value; } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { props["_MainTex_Offset"] = value; } }
        public void SetFloat(string n, float v) { props[n] = v; }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public void SetTextureScale(string n, Vector2 v) { props[n + "_Scale"] = v; }

        internal override Object Copy() { return new Material(this); }
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    // Pixels are kept bottom row first, as in Unity.
    public class Texture2D : Texture
    {
        readonly int w, h;
        Color32[] pixels;
        public readonly TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            w = width;
            h = height;
            this.format = format;
            pixels = new Color32[width * height];
        }
        public override int width { get { return w; } }
        public override int height { get { return h; } }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        /// <summary>
        /// The mip level is ignored and the full image is returned, unlike Unity, where level 1 and
        /// up give smaller images; the constructors likewise ignore mipmap and linear.
        /// </summary>
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            Array.Copy(colors, pixels, colors.Length);
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            }
            MemoryStream s = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
            return s.ToArray();
        }

        internal static Texture2D FromPng(byte[] bytes)
        {
            StbImageSharp.ImageResult img = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Texture2D t = new Texture2D(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0; x < img.Width; x++)
                {
                    int i = (y * img.Width + x) * 4;
                    t.pixels[(img.Height - 1 - y) * img.Width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            }
            return t;
        }
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float fieldOfView = 60f;
        public Color backgroundColor;

        // The first enabled, active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (go.destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public LightShadows shadows;
        public int cullingMask = -1;
    }
}
