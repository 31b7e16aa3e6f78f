// Stand-in for Unity's rendering, audio-visual and particle objects: they keep the values the
// game gives them and draw nothing. Camera does the projection maths (WorldToScreenPoint) that
// UI positions rest on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>
        /// Any name gives a new shader here, whereas Unity returns null when no shader of that name
        /// is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        internal static string NameOf(int id) { return ids.FirstOrDefault(p => p.Value == id).Key; }
    }

    public class Material : Object
    {
        public Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; m_Properties = new Dictionary<string, object>(source.m_Properties); }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public void SetColor(int id, Color value) { SetColor(Shader.NameOf(id), value); }
        public Color GetColor(string name) { return m_Properties.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
        public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }
        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(Shader.NameOf(id), value); }
        public float GetFloat(string name) { return m_Properties.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public float GetFloat(int id) { return GetFloat(Shader.NameOf(id)); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { m_Properties[name + "_Offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return m_Properties.TryGetValue(name + "_Offset", out var v) ? (Vector2)v : Vector2.zero; }
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal void CopyFrom(Dictionary<string, object> from) { values.Clear(); foreach (var p in from) values[p.Key] = p.Value; }
        internal Dictionary<string, object> Values { get { return values; } }
        public void Clear() { values.Clear(); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetColor(int id, Color value) { SetColor(Shader.NameOf(id), value); }
        public Color GetColor(string name) { return values.TryGetValue(name, out var v) && v is Color c ? c : new Color(0, 0, 0, 0); }
        public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(Shader.NameOf(id), value); }
        public float GetFloat(string name) { return values.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
    }

    public class Renderer : Component
    {
        public bool m_Enabled = true;
        public Material[] m_Materials = { new Material((Shader)null) };
        public Dictionary<string, object> m_PropertyBlock = new Dictionary<string, object>();
        [NonSerialized] bool instanced;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>Seen by the camera: enabled on an active object within the follow camera's sight.</summary>
        public bool isVisible
        {
            get
            {
                // Unity reports whether any camera drew the object last frame. Here only
                // Camera.main counts, with a quarter-viewport margin on each side, and with no
                // main camera every enabled renderer on an active object counts as visible.
                if (!m_Enabled || !gameObject.activeInHierarchy) return false;
                var cam = Camera.main;
                if (cam == null) return true;
                var v = cam.WorldToViewportPoint(transform.position);
                return v.z > 0f && v.x > -0.25f && v.x < 1.25f && v.y > -0.25f && v.y < 1.25f;
            }
        }
        // As in Unity, material(s) gives this renderer its own copies; sharedMaterial(s) the assets.
        public Material[] materials
        {
            get
            {
                if (!instanced) { m_Materials = m_Materials.Select(m => m == null ? null : new Material(m)).ToArray(); instanced = true; }
                return m_Materials;
            }
            set { m_Materials = value; instanced = true; }
        }
        public Material material
        {
            get { var m = materials; return m.Length == 0 ? null : m[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material sharedMaterial { get { return m_Materials.Length == 0 ? null : m_Materials[0]; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public int sortingOrder { get; set; }
        /// <summary>
        /// Unity gives the world bounds of the drawn mesh or sprite; here it is a box centred on
        /// the position and sized by the lossy scale.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        public void GetPropertyBlock(MaterialPropertyBlock block) { block.CopyFrom(m_PropertyBlock); }
        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            m_PropertyBlock = block == null ? new Dictionary<string, object>() : new Dictionary<string, object>(block.Values);
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite m_Sprite;
        public Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
    public class LineRenderer : Renderer
    {
        public Vector3[] m_Positions = new Vector3[0];
        public bool loop { get; set; }
        public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, value); } }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        /// <summary>
        /// Replaces the array, so positionCount becomes the input's length, whereas Unity copies
        /// into the existing positions and leaves positionCount unchanged.
        /// </summary>
        public void SetPositions(Vector3[] positions) { m_Positions = positions.ToArray(); }
    }
    public class TrailRenderer : Renderer { public void Clear() { } }

    public class MeshFilter : Component
    {
        public Mesh m_Mesh;
        /// <summary>
        /// Returns the shared mesh itself, creating an empty one only when none is set, whereas
        /// Unity's mesh getter gives this filter its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int m_Width = 2, m_Height = 2;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        public Color[] m_Pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Width = width; m_Height = height; m_Pixels = new Color[width * height];
        }
        /// <summary>
        /// Always RGBA32, whatever format the constructor got, whereas Unity reports the format the
        /// texture was made with.
        /// </summary>
        public TextureFormat format { get { return TextureFormat.RGBA32; } }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>Reads the active render texture's pixels; nothing is drawn here, so they stay clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, false); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color[width * height]; return true; }
        /// <summary>A real PNG of the texture's pixels.</summary>
        public byte[] EncodeToPNG() { return Png.Encode(m_Width, m_Height, m_Pixels); }
        /// <summary>
        /// Nothing is decoded: size and pixels stay as they were and any non-empty data counts as
        /// success, whereas Unity decodes the image and resizes the texture to fit it.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// Always measured at 100 pixels per unit and centred on the origin, whereas Unity uses the
        /// pixelsPerUnit given to Create and offsets the box by the pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name };
        }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }


    public class Camera : Behaviour
    {
        public float m_FieldOfView = 60f;
        public bool m_Orthographic;
        public float m_OrthographicSize = 5f;
        public Rect m_Rect = new Rect(0, 0, 1, 1);
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); } }
        public float aspect { get { return pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f; } }
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                var go = Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.CompareTag("MainCamera") && g.GetComponent<Camera>() != null && g.GetComponent<Camera>().enabled);
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        // Viewport coordinates: (0,0) bottom left, (1,1) top right; z is the distance along the view.
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            var local = transform.InverseTransformPoint(world);
            var scale = transform.lossyScale;
            local = new Vector3(local.x * scale.x, local.y * scale.y, local.z * scale.z);
            if (m_Orthographic)
                return new Vector3(0.5f + local.x / (2f * m_OrthographicSize * aspect), 0.5f + local.y / (2f * m_OrthographicSize), local.z);
            float tan = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(0.5f + local.x / (z * tan * aspect) * 0.5f, 0.5f + local.y / (z * tan) * 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var v = WorldToViewportPoint(world);
            var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        /// <summary>Draws nothing: there is no renderer here.</summary>
        public void Render() { }
    }

    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightType type { get; set; }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = Color.grey;
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a PNG of the (undrawn) screen.</summary>
        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var path = System.IO.Path.IsPathRooted(filename) ? filename : System.IO.Path.Combine(Application.persistentDataPath, filename);
            // Written at once, at an eighth of the screen size with superSize ignored, whereas
            // Unity captures at the end of the frame at the screen size times superSize.
            System.IO.File.WriteAllBytes(path, new Texture2D(Screen.width / 8, Screen.height / 8).EncodeToPNG());
        }
    }

    public class ParticleSystem : Component
    {
        public bool m_Playing;
        public bool m_PlayOnAwake = true;
        public float m_Duration = 1f;
        public bool m_Loop;
        public float m_Time;

        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        public bool isPaused { get { return false; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            m_Playing = true; m_Time = 0f;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) { p.m_Playing = true; p.m_Time = 0f; }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_Playing = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false; }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { Stop(withChildren); }
        /// <summary>
        /// Only clears the playing flag, so isPaused stays false and isStopped turns true, whereas
        /// a paused system in Unity reports isPaused and not isStopped.
        /// </summary>
        public void Pause() { m_Playing = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public bool IsAlive() { return m_Playing; }
        public bool IsAlive(bool withChildren) { return m_Playing; }

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return new MinMaxCurve(ps.m_Duration); } set { } }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_Playing; } set { } }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float f) { return new MinMaxCurve(f); }
        }
    }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public class ParticleSystemRenderer : Renderer { }

    public class AudioClip : Object { public float length { get; set; } }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even after a clip has ended, whereas Unity clears it
        /// when a non-looping clip finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 a, Vector3 b) { }
    }
}
