// Stand-in for Unity's Animator and AnimationCurve. The Animator keeps its parameters and its
// current state; what a clip would do (its animation events) comes from the controller the
// host sets up for the prefab: "on trigger Spawn, go to state Spawning and send
// FinishedSpawning after 0.5 s". AnimationCurve evaluates Hermite keys as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The controller asset: for a trigger or a state name, the state it leads to and the events its clip fires.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal class Rule { public string state; public List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>(); }
        internal readonly Dictionary<string, Rule> rules = new Dictionary<string, Rule>();
        public string defaultState = "Idle";

        /// <summary>Trigger or state <paramref name="key"/> plays <paramref name="state"/>, firing (seconds, message) events.</summary>
        public RuntimeAnimatorController On(string key, string state, params (float, string)[] events)
        {
            var r = new Rule { state = state };
            foreach (var e in events) r.events.Add(new KeyValuePair<float, string>(e.Item1, e.Item2));
            rules[key] = r;
            return this;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        internal float time;
        internal float clipLength;
        public bool IsName(string name) { return state == name || (state != null && name.EndsWith("." + state)); }
        public float normalizedTime { get { return clipLength > 0f ? time / clipLength : 0f; } }
        public float length { get { return clipLength; } }
        /// <summary>
        /// Always false in this stub, whatever the clip, where Unity reports whether the current
        /// state's motion loops.
        /// </summary>
        public bool loop { get { return false; } }
        /// <summary>
        /// A fixed 1 in this stub, where Unity gives the current state's speed.
        /// </summary>
        public float speed { get { return 1f; } }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();
        public RuntimeAnimatorController m_Controller;
        public Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        public float m_Speed = 1f;
        [NonSerialized] string currentState;
        [NonSerialized] float stateTime, stateLength;
        [NonSerialized] readonly List<KeyValuePair<float, string>> pending = new List<KeyValuePair<float, string>>();
        [NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();

        public Animator() { all.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        /// <summary>The state the animator is in (for the host's screen).</summary>
        public string CurrentState { get { return currentState ?? (m_Controller == null ? null : m_Controller.defaultState); } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name), name); }
        public void SetTrigger(int id) { SetTrigger(id, null); }
        void SetTrigger(int id, string name)
        {
            triggers.Add(id);
            if (name != null && Enter(name)) triggers.Remove(id);
            else if (name == null && m_Controller != null)
            {
                var key = m_Controller.rules.Keys.FirstOrDefault(k => StringToHash(k) == id);
                if (key != null && Enter(key)) triggers.Remove(id);
            }
        }

        public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return m_Parameters.TryGetValue(id, out var v) && v is bool b && b; }
        public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_Parameters[id] = value; }
        /// <summary>
        /// The damp time and delta time are ignored and the value is set at once, where Unity moves
        /// the parameter toward the value over the damp time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return m_Parameters.TryGetValue(id, out var v) && v is float f ? f : 0f; }
        public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_Parameters[id] = value; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        /// <summary>
        /// The layer and the normalized time are ignored and the state always starts from its
        /// beginning, where Unity starts it at the given normalized time on the given layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!Enter(stateName)) { currentState = stateName; stateTime = 0f; stateLength = 0f; pending.Clear(); }
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            var key = m_Controller?.rules.Keys.FirstOrDefault(k => StringToHash(k) == stateNameHash);
            if (key != null) Play(key, layer, normalizedTime);
        }
        /// <summary>
        /// The layer is ignored here, with one state for the whole animator, where Unity gives the
        /// state of the asked layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { state = CurrentState, time = stateTime, clipLength = stateLength };
        }
        public void Rebind() { currentState = null; pending.Clear(); triggers.Clear(); }
        public void Update(float deltaTime) { Advance(deltaTime); }

        // Follows the controller's rule for a trigger or state: a new state and its clip's events.
        bool Enter(string key)
        {
            if (m_Controller == null || !m_Controller.rules.TryGetValue(key, out var rule)) return false;
            currentState = rule.state;
            stateTime = 0f;
            stateLength = rule.events.Count == 0 ? 0f : rule.events.Max(e => e.Key);
            pending.Clear();
            pending.AddRange(rule.events);
            return true;
        }

        void Advance(float dt)
        {
            stateTime += dt * m_Speed;
            foreach (var e in pending.ToArray())
            {
                if (e.Key > stateTime || !pending.Contains(e)) continue;
                pending.Remove(e);
                if (gameObject != null && gameObject.activeInHierarchy) gameObject.SendMessage(e.Value, null, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void StepAll(float deltaTime)
        {
            all.RemoveAll(a => a.destroyed);
            foreach (var a in all.ToArray())
            {
                if (a.gameObject == null || !a.enabled || !a.gameObject.activeInHierarchy) { if (a.gameObject != null && !a.gameObject.activeInHierarchy) a.Rebind(); continue; }
                // Enabled again (or first enabled): the controller's default state plays.
                if (a.currentState == null && a.m_Controller != null && !a.Enter(a.m_Controller.defaultState)) a.currentState = a.m_Controller.defaultState;
                a.Advance(deltaTime);
            }
        }
    }


    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] m_Keys;
        public AnimationCurve() { m_Keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys.OrderBy(k => k.time).ToArray(); }
        public Keyframe[] keys { get { return m_Keys.ToArray(); } set { m_Keys = value.OrderBy(k => k.time).ToArray(); } }
        public int length { get { return m_Keys.Length; } }
        public Keyframe this[int i] { get { return m_Keys[i]; } }
        public int MoveKey(int index, Keyframe key)
        {
            var keys = m_Keys.ToList();
            keys.RemoveAt(index);
            keys.Add(key);
            m_Keys = keys.OrderBy(k => k.time).ToArray();
            return Array.IndexOf(m_Keys, key);
        }

        public float Evaluate(float t)
        {
            if (m_Keys.Length == 0) return 0f;
            if (t <= m_Keys[0].time) return m_Keys[0].value;
            var last = m_Keys[m_Keys.Length - 1];
            if (t >= last.time) return last.value;
            for (int i = 0; i < m_Keys.Length - 1; i++)
            {
                var a = m_Keys[i]; var b = m_Keys[i + 1];
                if (t > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
                float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
                if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * m0 + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * m1;
            }
            return last.value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
    }
}
