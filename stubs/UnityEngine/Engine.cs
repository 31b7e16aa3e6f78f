// Stand-in for the Unity engine's player loop. Not a Unity API: this is the handle the host
// uses to load a scene and run frames. It sends the messages Unity sends (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnTrigger*), runs Invoke and
// coroutines, defers Destroy to the end of the frame, and finds trigger overlaps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
        static bool loading;

        /// <summary>Exceptions the game's code threw from a message; Unity logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Called after each message that threw.</summary>
        public static Action<Exception> OnError;
        /// <summary>Runs inside the frame, after Start and FixedUpdate and before Update: the host's input.</summary>
        public static event Action BeforeUpdate;

        class InvokeCall { public MonoBehaviour target; public string method; public float time; public float repeat; }

        internal static void Register(GameObject go) { objects.Add(go); }
        /// <summary>Every object of the scene, active or not, in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects() { return SceneObjects(); }
        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.ToArray().Where(g => !g.destroyed && !g.IsAssetPart);
        }

        // ---------------- Loading the scene ----------------

        /// <summary>Objects created from here on get no messages until EndLoad, as in a scene file.</summary>
        public static void BeginLoad() { loading = true; }
        /// <summary>Awakes and enables every root object, in the order they were made.</summary>
        public static void EndLoad()
        {
            loading = false;
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null).ToList())
                if (go.activeInHierarchy) Activate(go);
        }
        /// <summary>Marks an object as a prefab: it stays out of the scene and only its clones run.</summary>
        public static GameObject MakeAsset(GameObject go) { go.isAsset = true; return go; }

        // ---------------- Lifecycle ----------------

        internal static void ComponentAdded(Component c)
        {
            if (loading || !(c is MonoBehaviour mb)) return;
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!behaviours.Contains(mb)) behaviours.Add(mb);
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake", null, false);
                // As Unity does while a behaviour initializes: the application is running and focused.
                if (!mb.destroyed) Send(mb, "OnApplicationPause", false, true);
            }
            if (mb.m_Enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                EnableBehaviour(mb);
        }

        internal static void Activate(GameObject go)
        {
            if (loading) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.m_IsActive && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            if (loading) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.onEnableCalled)
                {
                    DisableBehaviour(mb);
                    StopCoroutines(mb, x => true);
                }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.m_IsActive) Deactivate(child.gameObject);
        }

        internal static void EnableBehaviour(MonoBehaviour mb)
        {
            if (!mb.awoken) { Wake(mb); return; }
            if (mb.onEnableCalled) return;
            mb.onEnableCalled = true;
            if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStarts.Add(mb); }
            Send(mb, "OnEnable", null, false);
        }

        internal static void DisableBehaviour(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Send(mb, "OnDisable", null, false);
        }

        // ---------------- Destroy ----------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.destroyQueued && delay <= 0f && destroyQueue.Any(p => ReferenceEquals(p.Key, obj) && p.Value <= Time.time)) return;
            obj.destroyQueued = true;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray().Reverse()) if (!(c is Transform)) DestroyNow(c);
                var parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
                go.transform.parentRef = null;
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnableCalled) DisableBehaviour(mb);
                    if (mb.awoken) Send(mb, "OnDestroy", null, false);
                    StopCoroutines(mb, x => true);
                    CancelInvoke(mb, null);
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---------------- Messages ----------------

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + "|" + name + "|" + args;
            if (methodCache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                if (found == null && args == 1)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message on one behaviour; an exception is logged, as Unity does.</summary>
        internal static bool Send(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            var m = FindMethod(mb.GetType(), name, withArg ? 1 : 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
            return true;
        }

        internal static void Report(Exception ex)
        {
            Errors.Add(ex);
            Debug.LogException(ex);
            OnError?.Invoke(ex);
        }

        // ---------------- Invoke ----------------

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new InvokeCall { target = mb, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return invokes.Any(i => i.target == (object)mb && (method == null || i.method == method));
        }

        // ---------------- Coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        // Runs a coroutine until it waits on something; true while it lives.
        static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Report(ex); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.m_Seconds;
                co.waitingOn = y ?? (object)"frame";
                co.waitFrame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame, bool fixedStep)
        {
            var w = co.waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.waitFrame == Time.frameCount) return false;
            if (w is WaitForFixedUpdate) return fixedStep;
            if (fixedStep) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeTime;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return true;
        }

        static void RunCoroutines(bool endOfFrame, bool fixedStep)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.waitingOn == null) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame, fixedStep)) Step(co);
            }
        }

        // ---------------- The frame ----------------

        /// <summary>Runs one frame of dt seconds of unscaled time.</summary>
        public static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate runs once per frame whenever time moves, whatever the frame length,
            // where Unity runs as many fixed steps as the elapsed time holds, zero or several.
            if (Time.deltaTime > 0f)
            {
                Call("FixedUpdate");
                RunCoroutines(false, true);
                Physics.Step();
            }
            BeforeUpdate?.Invoke();
            RunStarts();
            Call("Update");
            RunInvokes();
            RunCoroutines(false, false);
            Animator.StepAll(Time.deltaTime);
            Call("LateUpdate");
            RunCoroutines(true, false);
            RunDestroys();
            RemoteSettings.Tick();
            Input.EndFrame();
        }

        /// <summary>The application closes: every behaviour gets OnApplicationQuit, as in Unity.</summary>
        public static void ApplicationQuit()
        {
            // Only OnApplicationQuit is sent here, where Unity goes on to disable and destroy the
            // scene's objects, sending OnDisable and OnDestroy.
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed) Send(mb, "OnApplicationQuit", null, false);
        }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (var mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.isActiveAndEnabled) { if (mb.onEnableCalled) { mb.startQueued = true; pendingStarts.Add(mb); } continue; }
                    mb.started = true;
                    Send(mb, "Start", null, false);
                }
                if (batch.All(b => b.startQueued)) break;
            }
        }

        static void Call(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy)
                    Send(mb, message, null, false);
        }

        static void RunInvokes()
        {
            foreach (var call in invokes.OrderBy(i => i.time).ToArray())
            {
                if (call.time > Time.time || !invokes.Contains(call)) continue;
                if (call.target.destroyed) { invokes.Remove(call); continue; }
                if (call.repeat > 0f) call.time += call.repeat; else invokes.Remove(call);
                var m = FindMethod(call.target.GetType(), call.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called."); continue; }
                try { m.Invoke(call.target, null); }
                catch (TargetInvocationException ex) { Report(ex.InnerException); }
            }
        }

        static void RunDestroys()
        {
            var due = destroyQueue.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due) destroyQueue.Remove(p);
            foreach (var p in due) DestroyNow(p.Key);
        }

        // ---------------- Triggers ----------------

        internal static void UpdateTriggers(List<Collider> colliders)
        {
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i]; var b = colliders[j];
                    // Any pair with at least one trigger counts here, where Unity sends trigger
                    // messages only when one of the two objects has a Rigidbody.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject) continue;
                    // Overlap is tested on the axis-aligned bounds, not on the collider shapes
                    // Unity tests, so a pair can touch here when their shapes would not.
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    var key = a.instanceId < b.instanceId ? (a, b) : (b, a);
                    now.Add(key);
                }
            var previous = overlaps;
            overlaps = now;
            // Only Enter and Exit are sent, where Unity also sends OnTriggerStay for each
            // overlapping pair on every physics step.
            foreach (var pair in now)
                if (!previous.Contains(pair)) SendTrigger(pair, "OnTriggerEnter");
            foreach (var pair in previous)
                if (!now.Contains(pair) && pair.Item1 && pair.Item2 && pair.Item1.Live && pair.Item2.Live)
                    SendTrigger(pair, "OnTriggerExit");
        }

        static void SendTrigger((Collider, Collider) pair, string message)
        {
            TriggerMessage(pair.Item1, pair.Item2, message);
            TriggerMessage(pair.Item2, pair.Item1, message);
        }

        static void TriggerMessage(Collider self, Collider other, string message)
        {
            if (!self || !other) return;
            foreach (var c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, message, other, true);
        }
    }
}
