// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject): Unity's null for destroyed objects, deferred
// Destroy, Instantiate, component lookup and the active hierarchy. The runtime that drives it
// is Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Registration, destroys, activation changes, component-added callbacks, invokes and
    /// coroutines are handed to Engine. GameObject keeps its Transform at components[0] and walks
    /// the transform tree for its child and parent lookups. FindObjectsOfType and the static
    /// GameObject.Find calls scan Engine.SceneObjects and keep only objects active in the
    /// hierarchy.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        [NonSerialized] internal int instanceId = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        public string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return this == (other as Object); }
        public override int GetHashCode() { return instanceId; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Engine.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so an asset is destroyed like any scene object,
        /// whereas Unity refuses to destroy an asset unless this is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!Alive(obj)) return;
            Engine.DestroyNow(obj);
        }
        /// <summary>
        /// Does nothing in this stub, while Unity keeps the target alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        public bool m_IsActive = true;
        public string m_Tag = "Untagged";
        public int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            Engine.Register(this);
            AddComponentInternal(typeof(Transform), false);
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, Type transformType)
        {
            m_Name = name;
            Engine.Register(this);
            AddComponentInternal(transformType, false);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_IsActive; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !m_IsActive) return false;
                var p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        // Active by its own flag and its parents', whether in the scene or in a prefab.
        internal bool ActiveChain { get { return m_IsActive && (transform.parent == null || transform.parent.gameObject.ActiveChain); } }
        internal bool IsAssetPart { get { return transform.root.gameObject.isAsset; } }
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        /// <summary>
        /// Gives null here, whereas in Unity this property is the Scene struct the object belongs
        /// to, not a GameObject.
        /// </summary>
        public GameObject scene { get { return null; } }
        public bool CompareTag(string t) { return m_Tag == t; }

        public void SetActive(bool value)
        {
            if (m_IsActive == value) return;
            bool was = activeInHierarchy;
            m_IsActive = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return AddComponentInternal(type, true); }
        internal Component AddComponentInternal(Type type, bool lifecycle)
        {
            if (type == typeof(RectTransform) && components.Count > 0 && !(components[0] is RectTransform))
            {
                // A UI object: its Transform becomes a RectTransform, as Unity does.
                var old = (Transform)components[0];
                var rt = new RectTransform { gameObjectRef = this };
                rt.CopyFrom(old);
                components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponentInternal(r, lifecycle);
            if (lifecycle) Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in Hierarchy(includeInactive))
            {
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Hierarchy(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Hierarchy(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        // Depth first, self first; without includeInactive an inactive object hides its subtree.
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (destroyed || (!includeInactive && !ActiveChain)) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.Hierarchy(includeInactive))
                    yield return g;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= Engine.Send(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored and each object is sent with DontRequireReceiver, so
            // a missing receiver is never logged, unlike Unity, which logs an error under
            // RequireReceiver.
            foreach (var g in Hierarchy(false).ToArray()) g.SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split(new[] { '/' }, 2);
                var root = Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.transform.parent == null && g.name == parts[0]);
                var t = root == null ? null : root.transform.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.m_Tag == tag); }
    }


    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;
        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef == null ? null : gameObjectRef.transform; } }
        public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
        public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }
        public bool CompareTag(string tag) { return gameObjectRef.CompareTag(tag); }

        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { gameObjectRef.GetComponents(results); }
        public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectRef.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return gameObjectRef.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObjectRef.BroadcastMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        public bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObjectRef != null && gameObjectRef.activeInHierarchy)
                {
                    if (value) Engine.EnableBehaviour(mb);
                    else Engine.DisableBehaviour(mb);
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObjectRef != null && gameObjectRef.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableCalled, startQueued;

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }
        /// <summary>
        /// Only ever 0 or 1 here, while Unity reports fractional progress as an operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public event Action<AsyncOperation> completed;
        protected internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeTime;
        internal int waitFrame;
        internal bool done;
    }
}
