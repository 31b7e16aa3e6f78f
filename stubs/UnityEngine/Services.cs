// Stand-in for Unity's services: Remote Settings (the values of a settings file that ships with
// the game, Resources/RemoteSettings.json, or of the file Engine.RemoteSettingsFile names, as the
// server would send them; raised through Updated once they are read),
// Analytics (records and logs what it is sent), asset bundles (the host registers a bundle's
// assets under its file path) and the bundle cache.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        static Dictionary<string, JsonElement> values;

        // The first frame's end stands for the answer from the server: the file is read, then Updated.
        internal static void Tick()
        {
            if (values == null) ForceUpdate();
        }

        /// <summary>
        /// The file is read and Updated is raised at once, within this call; Unity's ForceUpdate
        /// asks the server and raises Updated later, when the answer arrives.
        /// </summary>
        public static void ForceUpdate()
        {
            values = new Dictionary<string, JsonElement>();
            string text = Engine.RemoteSettingsFile != null ? System.IO.File.ReadAllText(Engine.RemoteSettingsFile) : Resources.Load<TextAsset>("RemoteSettings")?.text;
            if (text != null)
                using (var doc = JsonDocument.Parse(text))
                    foreach (var p in doc.RootElement.EnumerateObject()) values[p.Name] = p.Value.Clone();
            Updated?.Invoke();
        }

        static bool Get(string key, out JsonElement e)
        {
            e = default(JsonElement);
            return values != null && values.TryGetValue(key, out e);
        }
        public static bool HasKey(string key) { return Get(key, out _); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, out var e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, out var e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
        public static bool GetBool(string key) { return GetBool(key, false); }
        public static bool GetBool(string key, bool defaultValue)
        {
            if (!Get(key, out var e)) return defaultValue;
            return e.ValueKind == JsonValueKind.True || (e.ValueKind != JsonValueKind.False && defaultValue);
        }
    }

    public class AssetBundle : Object
    {
        /// <summary>Bundles by file path, as the host registers them.</summary>
        public static readonly Dictionary<string, Dictionary<string, Object>> Registered = new Dictionary<string, Dictionary<string, Object>>();
        internal Dictionary<string, Object> assets;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Registered.TryGetValue(path, out var assets))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = path, assets = assets };
        }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type)
        {
            return assets.TryGetValue(name, out var a) && type.IsInstanceOfType(a) ? a : null;
        }
        public bool Contains(string name) { return assets.ContainsKey(name); }
        /// <summary>
        /// The argument is ignored and only the bundle itself is marked destroyed, so assets
        /// already loaded stay usable; Unity's Unload(true) also destroys them.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public static class Caching
    {
        public static bool compressionEnabled { get; set; }
        public static bool ready { get { return true; } }
        /// <summary>
        /// Nothing is cleared here and true comes back at once; Unity's calls delete cached bundle
        /// files and report false when the cache is in use.
        /// </summary>
        public static bool ClearAllCachedVersions(string assetBundleName) { return true; }
        public static bool ClearCache() { return true; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Every event sent, with its parameters, in order.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, new Dictionary<string, object>()); }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Debug.Log("Analytics: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
            return AnalyticsResult.Ok;
        }
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult FirstInteraction() { return Analytics.CustomEvent("first_interaction"); }
        public static AnalyticsResult TutorialStart(string tutorialId) { return Analytics.CustomEvent("tutorial_start", new Dictionary<string, object> { { "tutorial_id", tutorialId } }); }
        public static AnalyticsResult TutorialComplete() { return Analytics.CustomEvent("tutorial_complete"); }
    }
}
