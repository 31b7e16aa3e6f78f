// One run of the game: loads the scene, runs the frame loop and carries out the player's
// commands (DESIGN.md): wait S, tap Class.Method [args], touch down X Y / move X Y / up,
// key NAME, screen, prefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
    public class Session
    {
        /// <summary>The frame step: the game runs at 30 frames a second of game time.</summary>
        public const float FrameStep = 1f / 30f;

        readonly StringBuilder errors = new StringBuilder();
        public bool Quit => Engine.QuitRequested;

        /// <param name="prefsFile">The PlayerPrefs file; null keeps PLAYERPREFS_FILE or the default.</param>
        /// <param name="remoteSettings">A remote settings file in place of the game's own.</param>
        public Session(string prefsFile = null, int seed = 1, string remoteSettings = null)
        {
            if (remoteSettings != null) Engine.RemoteSettingsFile = remoteSettings;
            if (prefsFile != null)
            {
                Engine.PrefsPath = prefsFile;
                Engine.DataPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(prefsFile)), "data");
            }
            UnityEngine.Random.InitState(seed);
            Engine.LogSink = (type, text) =>
            {
                if (type == LogType.Exception) errors.AppendLine("exception: " + text.Split('\n')[0]);
                if (Environment.GetEnvironmentVariable("GAME_LOG") == "1") Console.Error.WriteLine(type + ": " + text);
            };
            Time.fixedDeltaTime = FrameStep;
            Scene.Load();
            Engine.Frame(FrameStep);
        }

        /// <summary>Carries out one command line; returns what it prints.</summary>
        public string Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return "";
            string result;
            try { result = Run(words); }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException || ex is InvalidOperationException)
            {
                result = "error: " + ex.Message + "\n";
            }
            PlayerPrefs.Save();
            string errs = errors.ToString();
            errors.Clear();
            return errs + result;
        }

        string Run(string[] w)
        {
            switch (w[0])
            {
                case "wait":
                    Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
                    return "";
                case "tap":
                    return Tap(w[1], w.Skip(2).ToArray());
                case "touch":
                    if (w[1] == "down") Engine.TouchDown(Num(w[2]), Num(w[3]));
                    else if (w[1] == "move") Engine.TouchMove(Num(w[2]), Num(w[3]));
                    else if (w[1] == "up") Engine.TouchUp();
                    else throw new ArgumentException("touch down X Y | touch move X Y | touch up");
                    Engine.Frame(FrameStep);
                    return "";
                case "key":
                    Engine.KeyPress((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    Engine.Frame(FrameStep);
                    return "";
                case "screen":
                    return Display.Print();
                case "prefs":
                    return string.Concat(PlayerPrefs.All().Select(p => p.Key + " = " + Convert.ToString(p.Value, CultureInfo.InvariantCulture) + "\n"));
                default:
                    throw new ArgumentException("unknown command '" + w[0] + "' (wait, tap, touch, key, screen, prefs)");
            }
        }

        static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public void Wait(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            for (int i = 0; i < frames && !Quit; i++) Engine.Frame(FrameStep);
        }

        // What a button wired in the scene does: the public handler on the scene's component
        // of that class (or, as Name/Class.Method, on the one of the active object so named;
        // Name/GameObject.Method on the object so named, hidden or not), called inside a frame
        // as the event system would.
        string Tap(string target, string[] args)
        {
            int dot = target.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("tap Class.Method [args]");
            string className = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            int slash = className.IndexOf('/');
            string objectName = slash < 0 ? null : className.Substring(0, slash), typeName = className.Substring(slash + 1);
            UnityEngine.Object component = typeName == "GameObject" ? Engine.Objects().FirstOrDefault(g => g.name == objectName)
                : slash < 0 ? Scene.Find(className, methodName) : Engine.Objects().Where(g => g.activeInHierarchy && g.name == objectName)
                .SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == typeName);
            if (component == null) throw new ArgumentException("no " + className + " in the scene");
            // A handler the scene's buttons call is reached through one of them: the button is pressed
            // (all it does happens); a hidden or disabled button can't be pressed.
            string argument = args.Length == 0 ? null : string.Join(" ", args);
            var buttons = Scene.Buttons().Where(b => b.onClick.m_PersistentCalls.Any(c => c.m_Target == component && c.m_MethodName == methodName)).ToList();
            var button = buttons.FirstOrDefault(b => b.isActiveAndEnabled && b.interactable
                && b.onClick.m_PersistentCalls.Any(c => c.m_Target == component && c.m_MethodName == methodName && c.m_Argument == argument));
            if (buttons.Count > 0 && button == null)
                return "no active button calls " + target + "\n";
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null) throw new ArgumentException("no public " + className + "." + methodName + " with " + args.Length + " argument(s)");
            var values = method.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
            Action press = () =>
            {
                try
                {
                    if (button != null) button.Press();
                    else method.Invoke(method.IsStatic ? null : component, values);
                }
                catch (TargetInvocationException ex) { Engine.Errors.Add(ex.InnerException); Debug.LogException(ex.InnerException); }
            };
            Engine.BeforeUpdate += press;
            try { Engine.Frame(FrameStep); }
            finally { Engine.BeforeUpdate -= press; }
            return "";
        }

        static object Parse(string s, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(string)) return s;
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Ends the run as the phone does when the game is closed: the save is written.</summary>
        public void Close()
        {
            Engine.ApplicationQuit();
            PlayerPrefs.Save();
        }
    }
}
