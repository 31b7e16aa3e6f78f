// The tools the scene is built with: objects, components, serialized values (set by field
// name, as the scene file holds them), labels, buttons wired to their handlers, and the
// deserialization Unity does for every scene object and prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    static class SceneKit
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                if (parent is RectTransform) go.AddComponent<RectTransform>();
                go.transform.SetParent(parent, false);
            }
            go.SetActive(active);
            return go;
        }

        public static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>Every prefab made, so loading can deserialize them as it does the scene.</summary>
        public static readonly List<GameObject> Prefabs = new List<GameObject>();

        /// <summary>A prefab: an object outside the scene that only its clones run.</summary>
        public static GameObject Prefab(string name, bool ui = false)
        {
            var go = new GameObject(name);
            if (ui) go.AddComponent<RectTransform>();
            Prefabs.Add(go);
            return Engine.MakeAsset(go);
        }

        public static GameObject At(this GameObject go, float x, float y, float z)
        {
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>Adds a component and sets its serialized fields.</summary>
        public static T Add<T>(this GameObject go, params (string, object)[] values) where T : Component
        {
            var c = go.GetComponent<T>();
            if (c == null || typeof(T) == typeof(Component)) c = go.AddComponent<T>();
            foreach (var (field, value) in values) Set(c, field, value);
            return c;
        }

        /// <summary>Sets a serialized field (public or private, on the class or a base class).</summary>
        public static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, Convert(value, f.FieldType));
                return;
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        public static object Get(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsArray && value is IEnumerable items)
            {
                var list = items.Cast<object>().ToList();
                var arr = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) arr.SetValue(Convert(list[i], type.GetElementType()), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable seq)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in seq) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (value is Component c && type == typeof(GameObject)) return c.gameObject;
            if (value is Component c2 && typeof(Component).IsAssignableFrom(type)) return c2.GetComponent(type);
            if (type.IsEnum) return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A [Serializable] data object with its fields.</summary>
        public static T Data<T>(params (string, object)[] values) where T : new()
        {
            var d = new T();
            foreach (var (field, value) in values) Set(d, field, value);
            return d;
        }

        /// <summary>A text whose content comes from row <paramref name="row"/> of Loc_Strings (0: set by code).</summary>
        public static Text Label(Transform parent, string name, int row = 0, string text = "")
        {
            var go = Ui(name, parent);
            var label = go.AddComponent<Text>();
            label.text = text;
            label.raycastTarget = false;
            if (row > 0) go.Add<UILocTextLabel>(("csvLineNo", row), ("isTranslated", true));
            return label;
        }

        /// <summary>A button that calls target.method(argument) when tapped, labelled from a Loc_Strings row.</summary>
        public static Button Button(Transform parent, string name, UnityEngine.Object target, string method, int row = 0, string argument = null)
        {
            var go = Ui(name, parent);
            go.AddComponent<Image>();
            go.AddComponent<Animator>();
            var button = go.AddComponent<Button>();
            if (target != null) button.onClick.AddPersistentListener(target, method, argument);
            if (row > 0) Label(go.transform, "Label", row);
            return button;
        }

        /// <summary>Wires an existing button (one the code refers to) to a handler.</summary>
        public static Button Wire(this Button button, UnityEngine.Object target, string method, int row = 0, string argument = null)
        {
            button.onClick.AddPersistentListener(target, method, argument);
            if (row > 0 && button.GetComponentInChildren<Text>(true) == null) Label(button.transform, "Label", row);
            return button;
        }

        /// <summary>
        /// What loading a scene or prefab gives every component of the game: arrays, lists,
        /// strings and [Serializable] objects are never null; and what the scene's designer
        /// hooked up: each referenced UI element, transform, animator or object that was not
        /// wired by hand is a child named after the field. Prefab-like fields must be wired by
        /// hand; they are reported if left empty.
        /// </summary>
        public static void Deserialize(GameObject root)
        {
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true).ToList())
            {
                if (c.GetType().Assembly != typeof(GameManager).Assembly) continue;
                for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsStatic || f.IsNotSerialized || !(f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) continue;
                        object value = f.GetValue(c);
                        if (value == null || value is UnityEngine.Object o && !o) f.SetValue(c, Default(c, f));
                        else if (IsSerializableClass(f.FieldType)) FillData(value);
                    }
            }
        }

        static readonly Type[] Hookable = { typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(Text), typeof(Image), typeof(RawImage),
            typeof(Button), typeof(Slider), typeof(Animator), typeof(ParticleSystem), typeof(TMPro.TextMeshPro), typeof(TMPro.TextMeshProUGUI),
            typeof(MeshRenderer), typeof(SpriteRenderer), typeof(Camera), typeof(ContentSizeFitter) };

        static object Default(MonoBehaviour owner, FieldInfo f)
        {
            var type = f.FieldType;
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (IsSerializableClass(type)) { var d = Activator.CreateInstance(type, true); FillData(d); return d; }
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type)) return Activator.CreateInstance(type);
            if (!Hookable.Contains(type) || f.GetCustomAttribute<HideInInspector>() != null || Empty.Contains(owner.GetType().Name + "." + f.Name)) return null;
            if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name.IndexOf("pfx", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return null;
            }
            bool ui = owner.transform is RectTransform;
            var child = ui ? Ui(f.Name, owner.transform) : Go(f.Name, owner.transform);
            if (type == typeof(GameObject)) return child;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return child.transform;
            if (type == typeof(Button)) { child.AddComponent<Image>(); child.AddComponent<Animator>(); }
            var component = child.AddComponent(type);
            if (component is Graphic graphic) graphic.raycastTarget = false;
            return component;
        }

        // Public fields the game fills at run time, which the scene leaves empty.
        static readonly HashSet<string> Empty = new HashSet<string> { "ObsKitSpawner.debugKit", "UICharacterSpawner.currentCharacter", "OBSKit.kitAnchorPoint" };

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
                && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)
                && t.GetConstructor(Type.EmptyTypes) != null;
        }

        static void FillData(object data)
        {
            foreach (var f in data.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsNotSerialized || !(f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) continue;
                if (f.GetValue(data) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(data, "");
                else if (f.FieldType.IsArray) f.SetValue(data, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            }
        }
    }
}
