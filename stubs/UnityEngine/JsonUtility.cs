// Stand-in for UnityEngine.JsonUtility: Unity's field rules (public or [SerializeField] fields, [Serializable] nested types, List<T> and arrays, enums as numbers), written with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(writer, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            // A type derived from Object, such as a MonoBehaviour, is still created here; Unity's
            // FromJson refuses such types and requires FromJsonOverwrite on an existing instance.
            object obj = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, obj);
            return (T)obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                ReadObject(doc.RootElement, objectToOverwrite);
        }

        // The fields Unity serializes, base class fields first.
        static List<FieldInfo> Fields(Type type)
        {
            var types = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) types.Insert(0, t);
            var fields = new List<FieldInfo>();
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType))
                        fields.Add(f);
            return fields;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            // Arrays and Lists nested inside one another are accepted here through the recursion,
            // whereas Unity's serializer does not support multilevel collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Fields referencing an Object are left out here entirely, whereas Unity's JsonUtility
            // writes them as instance IDs.
            return !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
            else if (t.IsArray || t.IsGenericType)
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, e, item);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t, true));
        }

        static void ReadObject(JsonElement json, object obj)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (json.TryGetProperty(f.Name, out JsonElement value))
                    f.SetValue(obj, ReadValue(value, f.FieldType, f.GetValue(obj)));
        }

        static object ReadValue(JsonElement json, Type t, object existing)
        {
            if (t == typeof(string)) return json.GetString();
            if (t == typeof(bool)) return json.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, json.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(json.GetDouble(), t);
            if (t.IsArray || t.IsGenericType)
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? Array.CreateInstance(e, json.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                int i = 0;
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object value = ReadValue(item, e, null);
                    if (t.IsArray) list[i++] = value; else list.Add(value);
                }
                return list;
            }
            object target = existing ?? Activator.CreateInstance(t, true);
            ReadObject(json, target);
            return target;
        }
    }
}
