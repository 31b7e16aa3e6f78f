// Drives the game the way the host does: each Game is a fresh start of the program (its own
// load context, so the game's statics start clean) on its own PlayerPrefs file, taking the
// host's commands and returning what the host prints.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace Tests
{
    public sealed class Game : IDisposable
    {
        static readonly string Bin = AppContext.BaseDirectory;
        static readonly string[] Own = { "Host", "Game", "Stubs" };

        readonly Context context;
        readonly object session;
        readonly MethodInfo execute;
        public readonly string PrefsFile;

        sealed class Context : AssemblyLoadContext
        {
            public Context() : base(isCollectible: true) { }
            protected override Assembly Load(AssemblyName name)
            {
                return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(Bin, name.Name + ".dll")) : null;
            }
        }

        /// <summary>Starts the game; with a prefs file, on that save (a later start of the same player).</summary>
        public Game(string prefsFile = null, string remoteSettings = null)
        {
            PrefsFile = prefsFile ?? NewSave(null);
            context = new Context();
            var host = context.LoadFromAssemblyName(new AssemblyName("Host"));
            var type = host.GetType("Host.Session");
            session = Activator.CreateInstance(type, PrefsFile, 1, remoteSettings);
            execute = type.GetMethod("Execute");
        }

        /// <summary>A new save file, holding the given PlayerPrefs (JSON members, e.g. "\"ftueComplete\": 1").</summary>
        public static string NewSave(string members)
        {
            string file = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "prefs.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (members != null) File.WriteAllText(file, "{" + members + "}");
            return file;
        }

        /// <summary>A player who has finished the tutorial, with the given PlayerPrefs besides.</summary>
        public static Game Returning(string members = null)
        {
            return new Game(NewSave("\"ftueComplete\": 1, \"FirstPlayPopup\": 1" + (members == null ? "" : ", " + members)));
        }

        /// <summary>Runs command lines; returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            return string.Concat(lines.Select(l => (string)execute.Invoke(session, new object[] { l })));
        }

        public string Screen() { return Run("screen"); }
        /// <summary>The game asked to close (Application.Quit).</summary>
        public bool Quit => (bool)session.GetType().GetProperty("Quit").GetValue(session);
        public string Prefs() { return Run("prefs"); }

        /// <summary>
        /// A value of the running game the screen does not show, by path from a type:
        /// "GameManager.Instance.adCooldown", "AudioController.GetGlobalVolume()".
        /// </summary>
        public object Value(string path)
        {
            var parts = path.Split('.');
            int n = Enumerable.Range(1, parts.Length).First(i => context.Assemblies.Any(a => a.GetType(string.Join(".", parts.Take(i))) != null));
            var type = context.Assemblies.Select(a => a.GetType(string.Join(".", parts.Take(n)))).First(t => t != null);
            object value = null;
            foreach (var whole in parts.Skip(n))
            {
                string part = whole.Split('[')[0];
                var flags = (value == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
                if (part.EndsWith("()")) value = type.GetMethod(part.TrimEnd('(', ')'), flags, Type.EmptyTypes).Invoke(value, null);
                else
                {
                    var f = Field(type, part, flags);
                    value = f != null ? f.GetValue(value) : type.GetProperty(part, flags).GetValue(value);
                }
                if (whole.Contains("["))
                {
                    string key = whole.Split('[')[1].TrimEnd(']');
                    value = value is System.Collections.IDictionary d ? d[key] : ((System.Collections.IList)value)[int.Parse(key)];
                }
                type = value?.GetType();
            }
            return value;
        }

        static FieldInfo Field(Type type, string name, BindingFlags flags)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>Runs the game half a second at a time until the screen shows what is asked, at most the seconds given.</summary>
        public string WaitFor(Func<string, bool> shown, float seconds)
        {
            string screen = Screen();
            for (float t = 0; t < seconds && !shown(screen); t += 0.5f) { Run("wait 0.5"); screen = Screen(); }
            return screen;
        }

        bool closed;

        /// <summary>Closes the game as the phone does (the save is written).</summary>
        public void Dispose()
        {
            if (closed) return;
            closed = true;
            session.GetType().GetMethod("Close").Invoke(session, null);
            context.Unload();
        }
    }
}
