// Stand-in for Unity's JsonUtility: maps the fields Unity serializes (public or [SerializeField], of serializable types) to and from JSON.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Unity stops following nested serializable classes at this depth (their fields are then left out).
        private const int MaxDepth = 10;

        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            Type type = obj.GetType();
            if (obj is Object && !(obj is MonoBehaviour))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            JsonWriterOptions options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                NewLine = "\n",
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            MemoryStream buffer = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer, options))
            {
                writer.WriteStartObject();
                // A primitive, a string, an array or a list is no object with fields: Unity writes "{}".
                if (!IsLeaf(type) && !IsSequence(type))
                {
                    WriteFields(writer, obj, type, 0);
                }
                writer.WriteEndObject();
            }
            return Encoding.UTF8.GetString(buffer.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type) || IsLeaf(type) || IsSequence(type) || type.ContainsGenericParameters)
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            using (JsonDocument doc = Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                object result = NewInstance(type);
                ReadFields(doc.RootElement, result, type, 0);
                return result;
            }
        }

        private static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { MaxDepth = 256 });
            }
            catch (JsonException ex)
            {
                throw new ArgumentException("JSON parse error: " + ex.Message, ex);
            }
        }

        // ---- which fields Unity serializes ----

        // Instance fields, base class first, that are public or [SerializeField], not readonly, const or [NonSerialized],
        // and of a type Unity serializes. The engine's own base classes contribute none.
        private static FieldInfo[] SerializedFields(Type type)
        {
            return fieldCache.GetOrAdd(type, delegate(Type t)
            {
                List<Type> chain = new List<Type>();
                for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
                {
                    if (typeof(Object).IsAssignableFrom(c) && c.Assembly == typeof(Object).Assembly)
                    {
                        break;
                    }
                    chain.Insert(0, c);
                }
                List<FieldInfo> fields = new List<FieldInfo>();
                HashSet<string> names = new HashSet<string>(StringComparer.Ordinal);
                foreach (Type c in chain)
                {
                    foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                        {
                            continue;
                        }
                        if (!IsSerializableFieldType(f.FieldType))
                        {
                            continue;
                        }
                        if (names.Add(f.Name))
                        {
                            fields.Add(f);
                        }
                    }
                }
                return fields.ToArray();
            });
        }

        private static bool IsSerializableFieldType(Type t)
        {
            Type element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializableValueType(element);
            }
            return IsSerializableValueType(t);
        }

        private static bool IsSerializableValueType(Type t)
        {
            if (IsLeaf(t))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                // References to engine objects are written by Unity as instance ids, which mean nothing outside one run.
                return false;
            }
            return IsSerializableComposite(t);
        }

        private static bool IsSerializableComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsPointer || t.IsAbstract || t.IsInterface || t.IsArray || t.ContainsGenericParameters)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly)
            {
                // The runtime's own types (Dictionary, decimal, DateTime...) are not serialized by Unity, [Serializable] or not.
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Numbers, bools, chars, strings and enums: values written as one JSON token.
        private static bool IsLeaf(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string);
        }

        private static bool IsSequence(Type t)
        {
            return ElementType(t) != null;
        }

        // The element type of a one-dimensional array or of a List<T>; null for anything else.
        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        private static object NewInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(null);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----

        private static void WriteFields(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (depth >= MaxDepth && !IsLeaf(f.FieldType) && !IsSequence(f.FieldType))
                {
                    continue;
                }
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
                return;
            }
            if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
                return;
            }
            if (type.IsEnum)
            {
                WriteInteger(writer, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(float))
            {
                WriteReal(writer, (float)value, ((float)value).ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(double))
            {
                WriteReal(writer, (double)value, ((double)value).ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(char))
            {
                writer.WriteNumberValue((int)(char)value);
                return;
            }
            if (type.IsPrimitive)
            {
                WriteInteger(writer, value);
                return;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                writer.WriteStartArray();
                IEnumerable items = value as IEnumerable;
                if (items != null)
                {
                    foreach (object item in items)
                    {
                        if (!IsLeaf(element) && depth + 1 >= MaxDepth)
                        {
                            writer.WriteStartObject();
                            writer.WriteEndObject();
                            continue;
                        }
                        WriteValue(writer, item, element, depth + 1);
                    }
                }
                writer.WriteEndArray();
                return;
            }
            // Unity has no null for serializable classes: a null one is written with its default field values.
            object composite = value ?? NewInstance(type);
            writer.WriteStartObject();
            WriteFields(writer, composite, type, depth + 1);
            writer.WriteEndObject();
        }

        private static void WriteInteger(Utf8JsonWriter writer, object value)
        {
            if (value is ulong)
            {
                writer.WriteNumberValue((ulong)value);
            }
            else
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
        }

        // Reals always carry a fraction or an exponent, as Unity writes them (0.0, 1.5, 1E+20).
        private static void WriteReal(Utf8JsonWriter writer, double value, string text)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                // JSON has no token for these; Unity's writer emits them bare, which no reader accepts. Keep them readable.
                writer.WriteStringValue(text);
                return;
            }
            if (text.IndexOfAny(new char[] { '.', 'E', 'e' }) < 0)
            {
                text += ".0";
            }
            writer.WriteRawValue(text, true);
        }

        // ---- reading ----

        private static void ReadFields(JsonElement json, object target, Type type, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                JsonElement value;
                if (!json.TryGetProperty(f.Name, out value))
                {
                    continue;
                }
                if (depth >= MaxDepth && !IsLeaf(f.FieldType) && !IsSequence(f.FieldType))
                {
                    continue;
                }
                object result;
                if (TryRead(value, f.FieldType, f.GetValue(target), depth, out result))
                {
                    f.SetValue(target, result);
                }
            }
        }

        // Converts one JSON value to the field's type; false (the field keeps its value) when the JSON value does not fit.
        private static bool TryRead(JsonElement json, Type type, object existing, int depth, out object result)
        {
            result = null;
            if (type == typeof(string))
            {
                if (json.ValueKind == JsonValueKind.String)
                {
                    result = json.GetString();
                    return true;
                }
                return false;
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
                {
                    result = json.GetBoolean();
                    return true;
                }
                return false;
            }
            if (type.IsEnum)
            {
                object number;
                if (TryReadNumber(json, Enum.GetUnderlyingType(type), out number))
                {
                    result = Enum.ToObject(type, number);
                    return true;
                }
                return false;
            }
            if (type.IsPrimitive)
            {
                return TryReadNumber(json, type, out result);
            }
            Type element = ElementType(type);
            if (element != null)
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object value;
                    if (!TryRead(item, element, null, depth + 1, out value))
                    {
                        value = element.IsValueType ? Activator.CreateInstance(element) : (element == typeof(string) ? string.Empty : null);
                        if (value == null && !IsLeaf(element))
                        {
                            value = NewInstance(element);
                        }
                    }
                    list.Add(value);
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    result = array;
                }
                else
                {
                    result = list;
                }
                return true;
            }
            if (json.ValueKind != JsonValueKind.Object)
            {
                return false;
            }
            object composite = existing ?? NewInstance(type);
            ReadFields(json, composite, type, depth + 1);
            result = composite;
            return true;
        }

        // Any JSON number fits any numeric field: integers are truncated from reals and wrap like a C# unchecked cast.
        private static bool TryReadNumber(JsonElement json, Type type, out object result)
        {
            result = null;
            if (json.ValueKind != JsonValueKind.Number)
            {
                return false;
            }
            if (type == typeof(float))
            {
                result = (float)json.GetDouble();
                return true;
            }
            if (type == typeof(double))
            {
                result = json.GetDouble();
                return true;
            }
            if (type == typeof(bool))
            {
                return false;
            }
            long integer;
            ulong unsigned;
            if (json.TryGetInt64(out integer))
            {
                unsigned = unchecked((ulong)integer);
            }
            else if (json.TryGetUInt64(out unsigned))
            {
                integer = unchecked((long)unsigned);
            }
            else
            {
                double real = Math.Truncate(json.GetDouble());
                integer = real >= long.MaxValue ? long.MaxValue : (real <= long.MinValue ? long.MinValue : (long)real);
                unsigned = unchecked((ulong)integer);
            }
            unchecked
            {
                if (type == typeof(int))
                {
                    result = (int)integer;
                }
                else if (type == typeof(long))
                {
                    result = integer;
                }
                else if (type == typeof(short))
                {
                    result = (short)integer;
                }
                else if (type == typeof(byte))
                {
                    result = (byte)integer;
                }
                else if (type == typeof(sbyte))
                {
                    result = (sbyte)integer;
                }
                else if (type == typeof(ushort))
                {
                    result = (ushort)integer;
                }
                else if (type == typeof(uint))
                {
                    result = (uint)integer;
                }
                else if (type == typeof(ulong))
                {
                    result = unsigned;
                }
                else if (type == typeof(char))
                {
                    result = (char)integer;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
