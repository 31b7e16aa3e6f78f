// Stand-in for Unity's platform services: Time (following the host's frame step), Input
// (touches and keys the host feeds), Screen, Application, Debug, PlayerPrefs (kept in a file),
// Resources (data files and the assets the host registers) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Time and Input each step through a BeginFrame call from the host, and a touch's deltaTime is
    /// the current frame's only if Time steps before Input. PlayerPrefs loads its file on first use
    /// and writes only in Save. Resources serves host-registered assets first, then TextAssets read
    /// from disk and cached by path.
    /// </summary>
    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Grows by the host's frame step rather than by wall-clock time as in Unity, so
        /// WaitForSecondsRealtime also waits on those steps.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Indirect, Stylus }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>The player's finger and keys, as the host feeds them; a touch also drives mouse button 0.</summary>
    public static class Input
    {
        static Touch? touch;
        static bool touchDownPending, touchUpPending;
        static Vector2 pendingPosition, pressPosition;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Never more than one touch, whereas Unity reports several fingers at once.
        /// </summary>
        public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (!touch.HasValue || index != 0) throw new ArgumentException("Index out of bounds.");
            return touch.Value;
        }
        public static bool GetMouseButtonDown(int b) { return b == 0 && touch.HasValue && touch.Value.phase == TouchPhase.Began; }
        public static bool GetMouseButton(int b) { return b == 0 && touch.HasValue; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && touch.HasValue && touch.Value.phase == TouchPhase.Ended; }
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
        /// <summary>
        /// Reads the same set as GetKeyDown, so a fed key counts as held for just one frame, while
        /// Unity's GetKey stays true for as long as the key is down.
        /// </summary>
        public static bool GetKey(KeyCode k) { return keysDown.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return keysUp.Contains(k); }
        public static bool GetKeyDown(string k) { return Enum.TryParse(k, true, out KeyCode c) && GetKeyDown(c); }

        // The touch begins where the finger went down, though it moves before the next frame.
        internal static void Press(float x, float y) { touchDownPending = true; pendingPosition = pressPosition = new Vector2(x, y); }
        internal static void Move(float x, float y) { pendingPosition = new Vector2(x, y); }
        internal static void Release() { touchUpPending = true; }
        internal static void Key(KeyCode k) { keysPending.Add(k); }

        internal static void BeginFrame()
        {
            keysUp.Clear();
            keysUp.UnionWith(keysDown);
            keysDown.Clear();
            keysDown.UnionWith(keysPending);
            keysPending.Clear();
            if (touch.HasValue && touch.Value.phase == TouchPhase.Ended) touch = null;
            if (touchDownPending)
            {
                touchDownPending = false;
                touch = new Touch { fingerId = 0, position = pressPosition, rawPosition = pressPosition, phase = TouchPhase.Began, tapCount = 1 };
            }
            else if (touch.HasValue)
            {
                var t = touch.Value;
                var delta = pendingPosition - t.position;
                t.deltaPosition = delta;
                t.deltaTime = Time.unscaledDeltaTime;
                t.position = pendingPosition;
                t.phase = touchUpPending ? TouchPhase.Ended : delta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
                if (touchUpPending) touchUpPending = false;
                touch = t;
            }
            else touchUpPending = false;
            if (touch.HasValue) mousePosition = touch.Value.position;
        }
        internal static void EndFrame() { }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        /// <summary>
        /// A fixed value, whereas Unity reports the device's dpi.
        /// </summary>
        public static float dpi { get { return 420f; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) { SetResolution(w, h, fullscreen); }
    }


    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// platform, isEditor, isPlaying and the app strings below are fixed values in this stub,
        /// rather than read from the build and device as in Unity.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get { return "com.example.nightpath"; } }
        public static string productName { get { return "Night Path"; } }
        public static string version { get { return "1.0"; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// Records and logs the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Only raises a flag for Engine, whereas Unity's Quit ends the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
        // As on a phone, the id comes back later: at the next frame.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            Action answer = null;
            answer = () => { Engine.BeforeUpdate -= answer; callback?.Invoke("00000000-0000-0000-0000-000000000000", false, ""); };
            Engine.BeforeUpdate += answer;
            return true;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Engine.Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Engine.Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Engine.Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d) { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    /// <summary>Kept in a JSON file (Engine.PrefsPath), so progress lasts from one start to the next; a float is
    /// written with a point, so it reads back as a float.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static bool dirty;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(Engine.PrefsPath)) return;
            using (var doc = JsonDocument.Parse(File.ReadAllText(Engine.PrefsPath)))
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var v = p.Value;
                    if (v.ValueKind == JsonValueKind.String) values[p.Name] = v.GetString();
                    else if (v.TryGetInt32(out int i) && !v.GetRawText().Contains(".")) values[p.Name] = i;
                    else values[p.Name] = v.GetSingle();
                }
        }

        public static void SetInt(string key, int value) { Values[key] = value; dirty = true; }
        public static void SetFloat(string key, float value) { Values[key] = value; dirty = true; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; dirty = true; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); dirty = true; }

        public static void Save()
        {
            if (!dirty && File.Exists(Engine.PrefsPath)) return;
            dirty = false;
            var dir = Path.GetDirectoryName(Path.GetFullPath(Engine.PrefsPath));
            Directory.CreateDirectory(dir);
            using (var stream = File.Create(Engine.PrefsPath))
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var p in Values.OrderBy(p => p.Key, StringComparer.Ordinal))
                {
                    if (p.Value is int i) w.WriteNumber(p.Key, i);
                    else if (p.Value is float f) { w.WritePropertyName(p.Key); w.WriteRawValue(Math.Round(f, 6).ToString("0.0#####", CultureInfo.InvariantCulture)); }
                    else w.WriteString(p.Key, (string)p.Value);
                }
                w.WriteEndObject();
            }
        }

        /// <summary>Every saved key with its value, in key order (the host's prefs command).</summary>
        public static IEnumerable<KeyValuePair<string, object>> All() { return Values.OrderBy(p => p.Key, StringComparer.Ordinal); }
        internal static void Reset() { values = null; dirty = false; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    /// <summary>Data files from the game's Resources folder, and the assets the host registered.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (Engine.Assets.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            if (loaded.TryGetValue(path, out var cached)) return cached;
            string dir = Path.GetDirectoryName(Path.Combine(Engine.ResourcesPath, path));
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var match = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file);
            if (match == null) return null;
            var text = new TextAsset(File.ReadAllBytes(match), file);
            loaded[path] = text;
            return text;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Searches only host-registered assets whose key starts with path, not the files under
            // Engine.ResourcesPath that Load reads, while Unity's LoadAll loads everything in the
            // folder.
            return Engine.Assets.Where(p => p.Key.StartsWith(path)).Select(p => p.Value).OfType<T>().ToArray();
        }
        /// <summary>
        /// Does nothing, whereas Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        /// <summary>
        /// Completes at once without unloading anything, while Unity's operation finishes later,
        /// after it has freed unused assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
