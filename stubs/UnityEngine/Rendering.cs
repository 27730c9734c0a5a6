// Stand-in for the Unity engine's rendering side: shaders, materials with named properties, textures and render
// textures, meshes and renderers, cameras, text meshes, cloth and text assets. GL and Graphics draw no pixels:
// they record what is drawn (target, quads with their vertices and texture coordinates, blits with their
// material) so that a draw can be read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> registered = new Dictionary<string, Shader>();
        internal string[] properties = new string[0];
        public int passCount = 1;
        public int renderQueue = 2000;

        /// <summary>Stand-in only: the host declares a shader of the project, by name with its properties.</summary>
        public static Shader Create(string name, params string[] properties)
        {
            Shader s = new Shader { name = name, properties = properties };
            registered[name] = s;
            return s;
        }
        public static Shader Find(string name) { Shader s; return registered.TryGetValue(name, out s) ? s : null; }
    }

    public class Material : Object
    {
        [SerializeField] Dictionary<string, object> props = new Dictionary<string, object>();
        int queue = -1;
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; queue = source.queue;
            CopyPropertiesFromMaterial(source);
        }
        public void CopyPropertiesFromMaterial(Material m) { props = new Dictionary<string, object>(m.props); }

        public int passCount { get { return shader == null ? 1 : shader.passCount; } }
        public int renderQueue { get { return queue >= 0 ? queue : (shader == null ? 2000 : shader.renderQueue); } set { queue = value; } }
        public bool HasProperty(string propertyName) { return shader != null && shader.properties.Contains(propertyName); }

        T Get<T>(string key, T def) { object v; return props.TryGetValue(key, out v) ? (T)v : def; }
        public Color GetColor(string propertyName) { return Get(propertyName, HasProperty(propertyName) ? Color.white : Color.clear); }
        public void SetColor(string propertyName, Color c) { props[propertyName] = c; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTexture(string propertyName, Texture t) { props[propertyName] = t; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST.offset", Vector2.zero); }
        public void SetTextureOffset(string propertyName, Vector2 v) { props[propertyName + "_ST.offset"] = v; }
        public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST.scale", Vector2.one); }
        public void SetTextureScale(string propertyName, Vector2 v) { props[propertyName + "_ST.scale"] = v; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        /// <summary>Makes this material the one that the next GL primitives are drawn with.</summary>
        public bool SetPass(int pass) { GL.material = new Material(this); return true; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// In this stub the mipmap argument is ignored, and the pixels live only in this object.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        /// <summary>
        /// Empty in this stub, whereas Unity's Apply uploads the pixels set so far to the graphics
        /// card; here nothing reads the pixels back.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        /// <summary>Stand-in only: what was drawn into this target since it was last cleared.</summary>
        public readonly List<Graphics.DrawCall> draws = new List<Graphics.DrawCall>();
        public int depth;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
    }

    public static class Graphics
    {
        /// <summary>Stand-in only: one recorded draw.</summary>
        public class DrawCall
        {
            public string kind;            // "Clear", "Quad" or "Blit"
            public Material material;      // a copy, as the material was at the draw
            public Texture source;         // a blit's source
            public Color clearColor;
            public Vector3[] vertices = new Vector3[0];  // a quad's corners in target space (0..1)
            public Vector2[] uv = new Vector2[0];
        }
        internal static RenderTexture target;
        /// <summary>Stand-in only: what was drawn to the screen (no render target set).</summary>
        public static readonly List<DrawCall> screenDraws = new List<DrawCall>();

        internal static void Record(DrawCall d)
        {
            List<DrawCall> list = target == null ? screenDraws : target.draws;
            if (d.kind == "Clear") list.Clear();
            list.Add(d);
        }
        internal static void Reset() { target = null; screenDraws.Clear(); GL.material = null; }

        public static void SetRenderTarget(RenderTexture rt) { target = rt; }
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            mat.mainTexture = source;
            target = dest;
            Record(new DrawCall { kind = "Blit", material = new Material(mat), source = source });
        }
    }

    public static class GL
    {
        public const int QUADS = 7;
        internal static Material material;
        static Matrix4x4 matrix = Matrix4x4.identity;
        static Vector2 texCoord;
        static List<Vector3> verts = new List<Vector3>();
        static List<Vector2> uvs = new List<Vector2>();

        /// <summary>
        /// In this stub clearDepth is ignored. A colour clear empties the current target's recorded
        /// draws before adding itself, so each target keeps only what was drawn since its last
        /// clear.
        /// </summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor) Graphics.Record(new Graphics.DrawCall { kind = "Clear", clearColor = backgroundColor });
        }
        public static void LoadOrtho() { matrix = Matrix4x4.identity; }
        public static void MultMatrix(Matrix4x4 m) { matrix = matrix * m; }
        /// <summary>
        /// In this stub the mode is ignored, unlike Unity, which draws by the primitive named. End
        /// records every four vertices as one quad and drops any leftover fewer than four.
        /// </summary>
        public static void Begin(int mode) { verts.Clear(); uvs.Clear(); }
        public static void TexCoord2(float x, float y) { texCoord = new Vector2(x, y); }
        public static void Vertex3(float x, float y, float z) { verts.Add(matrix.MultiplyPoint(new Vector3(x, y, z))); uvs.Add(texCoord); }
        public static void End()
        {
            for (int i = 0; i + 3 < verts.Count; i += 4)
                Graphics.Record(new Graphics.DrawCall { kind = "Quad", material = material, vertices = verts.Skip(i).Take(4).ToArray(), uv = uvs.Skip(i).Take(4).ToArray() });
        }
    }

    public class Mesh : Object
    {
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles
        {
            get { return subMeshes.SelectMany(s => s).ToArray(); }
            set { subMeshes = new List<int[]> { value ?? new int[0] }; }
        }
        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (value < subMeshes.Count) subMeshes.RemoveRange(value, subMeshes.Count - value); }
        }
        public void SetTriangles(int[] tris, int submesh) { subMeshes[submesh] = tris; }
        public int[] GetTriangles(int submesh) { return subMeshes[submesh]; }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = null; }
        /// <summary>Bounds are worked out when read, so there is nothing to recalculate.</summary>
        public void RecalculateBounds() { }
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices) b.Encapsulate(v);
                return b;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] shared = new Material[0];
        readonly HashSet<Material> owned = new HashSet<Material>(ReferenceEqualityComparer.Instance);
        public bool enabled = true;
        public bool castShadows = true;
        public bool receiveShadows = true;

        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }
        public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { sharedMaterials = new Material[] { value }; } }
        /// <summary>The first read gives this renderer its own copies, named " (Instance)", as Unity does.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                    if (shared[i] != null && !owned.Contains(shared[i]))
                    {
                        shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                        owned.Add(shared[i]);
                    }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }
        public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } set { sharedMaterial = value; } }
        public virtual Mesh boundsMesh { get { MeshFilter f = GetComponent<MeshFilter>(); return f == null ? null : f.sharedMesh; } }
        public Bounds bounds
        {
            get
            {
                Mesh m = boundsMesh;
                Matrix4x4 w = transform.localToWorldMatrix;
                if (m == null || m.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Bounds b = new Bounds(w.MultiplyPoint(m.vertices[0]), Vector3.zero);
                foreach (Vector3 v in m.vertices) b.Encapsulate(w.MultiplyPoint(v));
                return b;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public override Mesh boundsMesh { get { return sharedMesh; } }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }
    }

    public class Font : Object { public Material material; }
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public Color color = Color.white;
    }
    public class Cloth : Component
    {
        public Vector3 externalAcceleration;
        public Vector3 randomAcceleration;
    }
    public class Animation : Behaviour { }
    public class AudioListener : Behaviour { }

    public class TextAsset : Object
    {
        [SerializeField] string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }
}
