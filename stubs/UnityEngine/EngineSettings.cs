// Stand-in for the Unity engine: the host's settings for one run of the game (not a Unity
// API). Where the save file lives, where the data files are, the assets Resources.Load returns,
// and where the log goes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>The PlayerPrefs file; PLAYERPREFS_FILE names it, else it sits in DataPath.</summary>
        public static string PrefsPath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(DataPathDefault(), "playerprefs.json");
        /// <summary>Application.persistentDataPath.</summary>
        public static string DataPath = DataPathDefault();
        /// <summary>The game's Resources folder, copied beside the program.</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>What Resources.Load returns besides the data files: the host registers them.</summary>
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        /// <summary>The remote settings the server sends: REMOTE_SETTINGS_FILE names a file; else the game's own.</summary>
        public static string RemoteSettingsFile = Environment.GetEnvironmentVariable("REMOTE_SETTINGS_FILE");
        /// <summary>Links Application.OpenURL opened.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        /// <summary>Where Debug.Log goes; null drops it.</summary>
        public static Action<LogType, string> LogSink = (type, text) => { if (type != LogType.Log) Console.Error.WriteLine(type + ": " + text); };

        static string DataPathDefault()
        {
            var file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
            return file != null ? Path.GetDirectoryName(Path.GetFullPath(file)) : Path.Combine(Directory.GetCurrentDirectory(), "save");
        }

        internal static void Write(LogType type, object message)
        {
            LogSink?.Invoke(type, message == null ? "Null" : message.ToString());
        }

        /// <summary>The player's finger on the screen, in pixels from the bottom left.</summary>
        public static void TouchDown(float x, float y) { Input.Press(x, y); }
        public static void TouchMove(float x, float y) { Input.Move(x, y); }
        public static void TouchUp() { Input.Release(); }
        public static void KeyPress(KeyCode key) { Input.Key(key); }
    }
}
