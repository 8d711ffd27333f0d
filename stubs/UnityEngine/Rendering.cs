// Stand-in for the Unity engine: renderers, sprites, textures, materials, cameras, canvases and particles (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum TextureFormat { RGBA32 }

    public class Texture : Object {
        internal int m_Width;
        internal int m_Height;
    }

    public sealed class Texture2D : Texture {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>
        /// Pixels are not kept and Apply uploads nothing, so a texture built here holds no colour
        /// data, unlike Unity, which stores each pixel set and uploads them on Apply.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public sealed class Sprite : Object {
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;

        Sprite() { }

        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;
        // In world units, around the pivot.
        public Bounds bounds {
            get {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
            return new Sprite { m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size), m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
        // Stand-in only: a blank placeholder of that size in pixels, pivot at the centre.
        public static Sprite Create(string name, float width, float height) {
            var tex = new Texture2D((int)width, (int)height) { name = name };
            Sprite s = Create(tex, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }

    public sealed class Shader : Object {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }
        /// <summary>
        /// Any name gives a shader, made on the first request and shared after that, unlike Unity,
        /// which returns null for a name it does not know.
        /// </summary>
        public static Shader Find(string name) {
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object {
        public Material(Shader shader) { name = shader != null ? shader.name : ""; }

        /// <summary>
        /// Every material starts at queue 3000 whatever its shader, while Unity takes the default
        /// queue from the shader.
        /// </summary>
        public int renderQueue { get; set; } = 3000;

        /// <summary>
        /// The Set calls keep no value, unlike Unity, where a material holds each property it is
        /// given.
        /// </summary>
        public void SetFloat(string n, float value) { }
        public void SetInt(string n, int value) { }
        public void SetVector(string n, Vector4 value) { }
        public void SetTexture(string n, Texture value) { }
    }

    public class Renderer : Component {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> { { "Default", 0 } };

        internal bool m_Enabled = true;
        internal Material m_Material;
        internal bool m_Instanced;
        internal string m_SortingLayer = "Default";
        internal int m_SortingOrder;
        internal bool m_Visible;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible {
            get {
                Camera cam = Camera.main;
                // With no main camera, an enabled renderer on an active object counts as visible
                // here; Unity reports whether some camera actually renders it.
                if (!m_Enabled || !m_GameObject.activeInHierarchy || cam == null) return m_Enabled && m_GameObject.activeInHierarchy;
                Bounds b = bounds;
                Rect view = cam.ViewRect();
                return new Rect(b.min.x, b.min.y, b.size.x, b.size.y).Overlaps(view) || view.Contains((Vector2)b.center);
            }
        }

        // Only objects whose scripts take OnBecameVisible or OnBecameInvisible are followed each frame.
        static readonly Dictionary<Type, bool> s_Listens = new Dictionary<Type, bool>();
        static bool Listens(Type type) {
            if (!s_Listens.TryGetValue(type, out bool listens))
                s_Listens[type] = listens = Engine.FindMethod(type, "OnBecameVisible", 0) != null || Engine.FindMethod(type, "OnBecameInvisible", 0) != null;
            return listens;
        }
        public string sortingLayerName { get => m_SortingLayer; set => m_SortingLayer = value ?? "Default"; }
        public int sortingLayerID {
            get {
                if (!s_Layers.TryGetValue(m_SortingLayer, out int id)) s_Layers[m_SortingLayer] = id = s_Layers.Count;
                return id;
            }
            set {
                foreach (var kv in s_Layers) if (kv.Value == value) { m_SortingLayer = kv.Key; return; }
            }
        }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; m_Instanced = false; } }
        // The first read makes this renderer's own copy, as the engine does.
        public Material material {
            get {
                if (!m_Instanced && m_Material != null) {
                    m_Material = (Material)m_Material.CloneAsset();
                    m_Material.name = m_Material.name.Replace("(Clone)", " (Instance)");
                }
                m_Instanced = true;
                return m_Material;
            }
            set { m_Material = value; m_Instanced = true; }
        }

        public virtual Bounds bounds {
            get {
                Vector3 s = transform.lossyScale;
                // A plain renderer gets a box the size of its scale, one unit on each side at
                // scale one, while Unity takes the bounds from the mesh or particles it draws.
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override void CopyFrom(Component source) => m_Visible = false;

        // After LateUpdate: a renderer is visible while enabled, active and overlapping the main
        // camera's view; changes send OnBecameVisible / OnBecameInvisible to its own object.
        internal static void UpdateVisibility() {
            Camera cam = Camera.main;
            Rect view = cam != null ? cam.ViewRect() : default(Rect);
            foreach (Renderer r in Engine.renderers.ToArray()) {
                if (r.m_Destroyed || !r.m_GameObject.m_Components.Any(c => c is MonoBehaviour && Listens(c.GetType()))) continue;
                bool active = r.m_GameObject.activeInHierarchy;
                bool vis = r.m_Enabled && active;
                if (vis && cam != null) {
                    Bounds b = r.bounds;
                    vis = new Rect(b.min.x, b.min.y, b.size.x, b.size.y).Overlaps(view) || view.Contains((Vector2)b.center);
                }
                if (vis == r.m_Visible) continue;
                r.m_Visible = vis;
                if (active) Engine.SendMessage(r.m_GameObject, vis ? "OnBecameVisible" : "OnBecameInvisible", Array.Empty<object>());
            }
        }
    }

    public sealed class SpriteRenderer : Renderer {
        internal Sprite m_Sprite;
        internal Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public override Bounds bounds {
            get {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds sb = m_Sprite.bounds;
                Vector3 s = transform.lossyScale;
                // The sprite's box is scaled but never rotated, unlike Unity, whose renderer
                // bounds enclose the rotated sprite.
                Vector3 size = Vector3.Scale(sb.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 1f));
                return new Bounds(transform.TransformPoint(sb.center), size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class ParticleRenderer : Renderer { }

    public sealed class TextMesh : Component {
        internal string m_Text = "";

        public string text { get => m_Text; set => m_Text = value; }
    }

    // Orthographic, looking down -z; no rotation is taken into account.
    public sealed class Camera : Behaviour {
        internal float m_OrthographicSize = 5f;
        internal float m_Aspect = -1f;

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; set => m_Aspect = value; }

        static Camera s_Main;
        static int s_MainFrame = -1;

        // The first enabled camera on an active object, one tagged MainCamera first (kept for the frame).
        public static Camera main {
            get {
                if (s_MainFrame == Time.frameCount && s_Main && s_Main.m_Enabled && s_Main.m_GameObject.activeInHierarchy) return s_Main;
                s_Main = Find();
                s_MainFrame = Time.frameCount;
                return s_Main;
            }
        }

        static Camera Find() {
            Camera first = null;
            foreach (Camera cam in Engine.cameras) {
                if (cam.m_Destroyed || !cam.m_Enabled || !cam.m_GameObject.activeInHierarchy) continue;
                if (cam.m_GameObject.tag == "MainCamera") return cam;
                // Falling back to the first enabled camera when none is tagged MainCamera differs
                // from Unity, where Camera.main is then null.
                if (first == null) first = cam;
            }
            return first;
        }

        internal Rect ViewRect() {
            float h = m_OrthographicSize * 2f, w = h * aspect;
            Vector3 p = transform.position;
            return new Rect(p.x - w / 2f, p.y - h / 2f, w, h);
        }

        internal static Vector3 WorldToScreen(Vector3 w, Vector3 cam, float size) {
            float hh = size, hw = size * Screen.width / Screen.height;
            return new Vector3(((w.x - cam.x) / hw + 1f) * 0.5f * Screen.width, ((w.y - cam.y) / hh + 1f) * 0.5f * Screen.height, w.z - cam.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p) {
            Vector3 c = transform.position;
            float hh = m_OrthographicSize, hw = hh * aspect;
            return new Vector3(((p.x - c.x) / hw + 1f) * 0.5f, ((p.y - c.y) / hh + 1f) * 0.5f, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) {
            Vector3 c = transform.position;
            float hh = m_OrthographicSize, hw = hh * aspect;
            return new Vector3(c.x + (v.x * 2f - 1f) * hw, c.y + (v.y * 2f - 1f) * hh, c.z + v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour {
        internal int m_SortingOrder;
        internal string m_SortingLayer = "Default";
        internal float m_ScaleFactor = 1f;

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayer; set => m_SortingLayer = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }

        // Layout is not computed: rects are what the scene and the scripts set.
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour {
        internal float m_Alpha = 1f;
        internal bool m_Interactable = true;
        internal bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    // Nothing is drawn: playing and clearing change nothing the game reads.
    public sealed class ParticleSystem : Component {
        public bool playOnAwake { get; set; } = true;

        public void Play() { }
        public void Clear() { }
    }

    // Legacy particles.
    public sealed class ParticleEmitter : Component {
        internal bool m_Emit = true;
        public bool emit { get => m_Emit; set => m_Emit = value; }
    }
}
