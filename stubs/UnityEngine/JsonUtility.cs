// Stand-in for Unity's JsonUtility: maps the fields Unity serializes (public or [SerializeField], of serializable types) to and from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Unity leaves out serializable classes nested deeper than this.
        private const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            MemoryStream buffer = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(writer, obj, obj.GetType(), 0);
            }
            return Encoding.UTF8.GetString(buffer.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException ex)
            {
                throw new ArgumentException("JSON parse error: " + ex.Message, ex);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                // In Unity, FromJson on a type derived from MonoBehaviour or ScriptableObject
                // throws ArgumentException. This stub builds any type with
                // Activator.CreateInstance, including through a private parameterless constructor,
                // and fails only when the type has no parameterless constructor.
                object result = Activator.CreateInstance(typeof(T), true);
                ReadObject(doc.RootElement, result, typeof(T), 0);
                return (T)result;
            }
        }

        // Instance fields, base class first, that are public or [SerializeField], not readonly, const or [NonSerialized],
        // and of a type Unity serializes. The engine's own base classes (MonoBehaviour...) contribute none.
        private static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type c = type; c != null && c != typeof(object) && c != typeof(ValueType) && !(typeof(Object).IsAssignableFrom(c) && c.Assembly == typeof(Object).Assembly); c = c.BaseType)
            {
                int at = 0;
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true))
                    {
                        fields.Insert(at++, f);
                    }
                }
            }
            return fields;
        }

        // Numbers, bools, strings, enums, [Serializable] classes and structs of the project, and arrays or lists of those.
        private static bool IsSerializable(Type t, bool allowSequence)
        {
            Type element = ElementType(t);
            if (element != null)
            {
                return allowSequence && IsSerializable(element, false);
            }
            // A field that holds a UnityEngine.Object reference is skipped here in both
            // directions, while Unity's ToJson writes such a field as an object holding its
            // instanceID.
            return IsLeaf(t) || (!t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false));
        }

        private static bool IsLeaf(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string);
        }

        // The element type of an array or of a List<T>; null for anything else.
        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in Fields(type))
            {
                if (depth < MaxDepth || IsLeaf(f.FieldType) || ElementType(f.FieldType) != null)
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            Type element = ElementType(type);
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (IsLeaf(type))
            {
                // Integers, enums as their number, chars as their code.
                writer.WriteNumberValue(value is char ? (char)value : Convert.ToDecimal(value, CultureInfo.InvariantCulture));
            }
            else if (element != null)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value ?? new object[0])
                {
                    WriteValue(writer, item, element, depth + 1);
                }
                writer.WriteEndArray();
            }
            else
            {
                // Unity has no null for serializable classes: a null one is written with its default field values.
                WriteObject(writer, value ?? Activator.CreateInstance(type, true), type, depth + 1);
            }
        }

        private static void ReadObject(JsonElement json, object target, Type type, int depth)
        {
            foreach (FieldInfo f in Fields(type))
            {
                JsonElement value;
                object result;
                if (json.TryGetProperty(f.Name, out value) && TryRead(value, f.FieldType, f.GetValue(target), depth, out result))
                {
                    f.SetValue(target, result);
                }
            }
        }

        // Converts one JSON value to the field's type; false (the field keeps its value) when the JSON value does not fit.
        private static bool TryRead(JsonElement json, Type type, object existing, int depth, out object result)
        {
            result = null;
            Type element = ElementType(type);
            if (type == typeof(string))
            {
                result = json.ValueKind == JsonValueKind.String ? json.GetString() : null;
            }
            else if (type == typeof(bool))
            {
                result = json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False ? (object)json.GetBoolean() : null;
            }
            else if (IsLeaf(type))
            {
                result = json.ValueKind == JsonValueKind.Number ? ReadNumber(json, type) : null;
            }
            else if (element != null && json.ValueKind == JsonValueKind.Array)
            {
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object value;
                    if (!TryRead(item, element, null, depth + 1, out value))
                    {
                        value = element == typeof(string) ? string.Empty : Activator.CreateInstance(element, true);
                    }
                    list.Add(value);
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    list = array;
                }
                result = list;
            }
            else if (element == null && json.ValueKind == JsonValueKind.Object && depth < MaxDepth)
            {
                result = existing ?? Activator.CreateInstance(type, true);
                ReadObject(json, result, type, depth + 1);
            }
            return result != null;
        }

        // Reals are truncated for integer fields.
        private static object ReadNumber(JsonElement json, Type type)
        {
            if (type == typeof(float) || type == typeof(double))
            {
                return Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            decimal d = Math.Truncate(json.GetDecimal());
            Type t = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            object n = t == typeof(char) ? (char)d : Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            return type.IsEnum ? Enum.ToObject(type, n) : n;
        }
    }
}
