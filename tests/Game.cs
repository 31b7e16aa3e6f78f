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
        public Game(string prefsFile = null)
        {
            PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "prefs.json");
            context = new Context();
            var host = context.LoadFromAssemblyName(new AssemblyName("Host"));
            var type = host.GetType("Host.Session");
            session = Activator.CreateInstance(type, PrefsFile, 1);
            execute = type.GetMethod("Execute");
        }

        /// <summary>Runs command lines; returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            return string.Concat(lines.Select(l => (string)execute.Invoke(session, new object[] { l })));
        }

        public string Screen() { return Run("screen"); }
        public string Prefs() { return Run("prefs"); }

        /// <summary>A static member of a type of the running game, for what the screen cannot show.</summary>
        public object Static(string typeName, string member)
        {
            var type = context.Assemblies.Select(a => a.GetType(typeName)).First(t => t != null);
            var f = type.GetField(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return f != null ? f.GetValue(null) : type.GetProperty(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
        }

        public void Dispose()
        {
            session.GetType().GetMethod("Close").Invoke(session, null);
            context.Unload();
        }
    }
}
