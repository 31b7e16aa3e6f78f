// Stand-in for Unity's Object.Instantiate: copies a GameObject with its children and each
// component's serialized fields (public or [SerializeField], serializable classes by value);
// references to objects inside the copied hierarchy point at the copies. The clone gets
// Awake/OnEnable once it is placed, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var root = Build(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            foreach (var pair in map)
                if (pair.Key is Transform from) CopyTransform(from, (Transform)pair.Value);

            var t = root.transform;
            if (position.HasValue)
            {
                t.SetParentSilently(parent);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                Vector3 pos = source.transform.position; Quaternion rot = source.transform.rotation;
                t.SetParentSilently(parent);
                if (worldSpace) { t.position = pos; t.rotation = rot; }
            }
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : map[original];
        }

        // Makes the objects and components, with no messages yet.
        static GameObject Build(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType());
            go.m_IsActive = source.m_IsActive;
            go.m_Tag = source.m_Tag;
            go.m_Layer = source.m_Layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var comp in source.components)
            {
                if (comp is Transform || comp.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                copy.gameObjectRef = go;
                go.components.Add(copy);
                map[comp] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var c = Build(child.gameObject, map);
                c.transform.parentRef = go.transform;
                go.transform.children.Add(c.transform);
            }
            return go;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.m_AnchorMin = a.m_AnchorMin; b.m_AnchorMax = a.m_AnchorMax; b.m_Pivot = a.m_Pivot; b.m_SizeDelta = a.m_SizeDelta;
            }
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity serializes: for the game's classes public or [SerializeField], not
        // [NonSerialized]; the engine stand-in's own state is copied whole.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Cloner).Assembly;
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsNotSerialized || fi.IsInitOnly && !engineType) continue;
                    if (typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
                    if (!engineType && !fi.IsPublic && fi.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engineType && !Serializable(fi.FieldType)) continue;
                    list.Add(fi);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var fi in Fields(from.GetType()))
                fi.SetValue(to, CopyValue(fi.GetValue(from), map, 0));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is Delegate) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            // Past depth 8 a nested object is no longer copied, so the clone shares it with the
            // original, where Unity's serializer copies plain serializable classes by value.
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 8) return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (value is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine") return value;
            object result;
            try { result = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { result = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            foreach (var fi in Fields(type))
                fi.SetValue(result, CopyValue(fi.GetValue(value), map, depth + 1));
            return result;
        }
    }
}
