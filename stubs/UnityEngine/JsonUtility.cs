// Stand-in for Unity's JsonUtility: the public and [SerializeField] fields of an object (and of
// its [Serializable] members) to and from JSON, as Unity writes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            // Unity skips readonly fields and fields whose type lacks [Serializable]; this stub
            // keeps every public or [SerializeField] instance field not marked [NonSerialized],
            // including readonly ones and fields of any class type.
            return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null));
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type type)
        {
            if (type == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (type == typeof(float)) w.WriteNumberValue((float)v);
            else if (type == typeof(double)) w.WriteNumberValue((double)v);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(IList).IsAssignableFrom(type))
            {
                // Nested lists and jagged arrays recurse here and are written out, whereas Unity
                // leaves such fields out of its JSON.
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (var item in (IList)v) WriteValue(w, item, element);
                w.WriteEndArray();
            }
            else if (v == null) WriteObject(w, Activator.CreateInstance(type));
            else WriteObject(w, v);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object obj)
        {
            using (var doc = JsonDocument.Parse(json))
                ReadObject(doc.RootElement, obj);
        }

        static void ReadObject(JsonElement e, object obj)
        {
            var fields = Fields(obj.GetType()).ToDictionary(f => f.Name);
            foreach (var p in e.EnumerateObject())
                if (fields.TryGetValue(p.Name, out var f))
                    f.SetValue(obj, ReadValue(p.Value, f.FieldType, f.GetValue(obj)));
        }

        static object ReadValue(JsonElement e, Type type, object existing)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(double)) return e.GetDouble();
            if (type.IsPrimitive) return Convert.ChangeType(e.GetInt64(), type);
            if (typeof(IList).IsAssignableFrom(type))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(x => ReadValue(x, element, null)).ToList();
                if (type.IsArray) { var a = Array.CreateInstance(element, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            var obj = existing ?? Activator.CreateInstance(type, true);
            ReadObject(e, obj);
            return obj;
        }
    }
}
