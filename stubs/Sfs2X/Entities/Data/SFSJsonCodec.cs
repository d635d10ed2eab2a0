// Replacement for the SmartFox 2X client API (Sfs2X): JSON forms of SFSObject / SFSArray — the plain form
// (ToJson / NewFromJsonData) and the typed wire form that keeps each entry's SFS type — written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Typed wire form: a value is the JSON array <c>[tag, value]</c>; an SFSObject is a JSON object whose
    /// members are typed values; an SFSArray is a JSON array of typed values. Tags: null, bool, byte, short, int,
    /// long, float, double, utf, bool[], byte[], short[], int[], long[], float[], double[], utf[], arr, obj.
    /// Primitive arrays carry plain JSON arrays; "obj" carries a typed object, "arr" a typed array.
    /// Non-finite floats and doubles are written as the strings "NaN", "Infinity", "-Infinity".
    /// Example: <c>{"money":["long",5000],"name":["utf","bob"],"cards":["arr",[["int",3],["int",7]]]}</c>.
    /// </summary>
    internal static class SFSJsonCodec
    {
        private static readonly string[] Tags =
        {
            "null", "bool", "byte", "short", "int", "long", "float", "double", "utf",
            "bool[]", "byte[]", "short[]", "int[]", "long[]", "float[]", "double[]", "utf[]", "arr", "obj"
        };

        private static readonly Dictionary<string, SFSDataType> TypesByTag = BuildTypesByTag();

        private static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Indented = false
        };

        private static Dictionary<string, SFSDataType> BuildTypesByTag()
        {
            Dictionary<string, SFSDataType> map = new Dictionary<string, SFSDataType>(StringComparer.Ordinal);
            for (int i = 0; i < Tags.Length; i++)
            {
                map[Tags[i]] = (SFSDataType)i;
            }
            return map;
        }

        public static string TagOf(SFSDataType type)
        {
            return Tags[(int)type];
        }

        public static string Write(Action<Utf8JsonWriter> body)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, WriterOptions))
                {
                    body(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static JsonElement Parse(string json, out JsonDocument document)
        {
            if (json == null)
            {
                throw new ArgumentNullException(nameof(json));
            }
            document = JsonDocument.Parse(json);
            return document.RootElement;
        }

        // ---- writing --------------------------------------------------------------------------------------

        public static void WriteTypedObject(Utf8JsonWriter writer, SFSObject obj)
        {
            writer.WriteStartObject();
            foreach (string key in obj.GetKeys())
            {
                writer.WritePropertyName(key);
                WriteTypedValue(writer, obj.GetData(key));
            }
            writer.WriteEndObject();
        }

        public static void WriteTypedArray(Utf8JsonWriter writer, SFSArray arr)
        {
            writer.WriteStartArray();
            for (int i = 0; i < arr.Size(); i++)
            {
                WriteTypedValue(writer, arr.GetWrappedElementAt(i));
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// SmartFox 2X's own client encodes each typed entry in its binary protocol. This stub
        /// instead writes it as the JSON pair [tag, value], so this output is not that protocol's
        /// byte form.
        /// </summary>
        public static void WriteTypedValue(Utf8JsonWriter writer, SFSDataWrapper wrapper)
        {
            writer.WriteStartArray();
            writer.WriteStringValue(TagOf(wrapper.Type));
            WriteData(writer, wrapper.Type, wrapper.Data, true);
            writer.WriteEndArray();
        }

        public static void WritePlainObject(Utf8JsonWriter writer, SFSObject obj)
        {
            writer.WriteStartObject();
            foreach (string key in obj.GetKeys())
            {
                writer.WritePropertyName(key);
                SFSDataWrapper wrapper = obj.GetData(key);
                WriteData(writer, wrapper.Type, wrapper.Data, false);
            }
            writer.WriteEndObject();
        }

        public static void WritePlainArray(Utf8JsonWriter writer, SFSArray arr)
        {
            writer.WriteStartArray();
            for (int i = 0; i < arr.Size(); i++)
            {
                SFSDataWrapper wrapper = arr.GetWrappedElementAt(i);
                WriteData(writer, wrapper.Type, wrapper.Data, false);
            }
            writer.WriteEndArray();
        }

        private static void WriteData(Utf8JsonWriter writer, SFSDataType type, object data, bool typed)
        {
            if (data == null)
            {
                writer.WriteNullValue();
                return;
            }
            switch (type)
            {
                case SFSDataType.BOOL:
                    writer.WriteBooleanValue((bool)data);
                    break;
                case SFSDataType.BYTE:
                    writer.WriteNumberValue((byte)data);
                    break;
                case SFSDataType.SHORT:
                    writer.WriteNumberValue((short)data);
                    break;
                case SFSDataType.INT:
                    writer.WriteNumberValue((int)data);
                    break;
                case SFSDataType.LONG:
                    writer.WriteNumberValue((long)data);
                    break;
                case SFSDataType.FLOAT:
                    WriteFloating(writer, (float)data, true);
                    break;
                case SFSDataType.DOUBLE:
                    WriteFloating(writer, (double)data, false);
                    break;
                case SFSDataType.UTF_STRING:
                    writer.WriteStringValue((string)data);
                    break;
                case SFSDataType.SFS_OBJECT:
                    if (typed)
                    {
                        WriteTypedObject(writer, (SFSObject)data);
                    }
                    else
                    {
                        WritePlainObject(writer, (SFSObject)data);
                    }
                    break;
                case SFSDataType.SFS_ARRAY:
                    if (typed)
                    {
                        WriteTypedArray(writer, (SFSArray)data);
                    }
                    else
                    {
                        WritePlainArray(writer, (SFSArray)data);
                    }
                    break;
                default:
                    // the primitive arrays: a plain JSON array in both forms
                    SFSDataType elementType = ElementTypeOf(type);
                    writer.WriteStartArray();
                    foreach (object element in (Array)data)
                    {
                        WriteData(writer, elementType, element, typed);
                    }
                    writer.WriteEndArray();
                    break;
            }
        }

        private static void WriteFloating(Utf8JsonWriter writer, double value, bool single)
        {
            if (double.IsNaN(value))
            {
                writer.WriteStringValue("NaN");
            }
            else if (double.IsPositiveInfinity(value))
            {
                writer.WriteStringValue("Infinity");
            }
            else if (double.IsNegativeInfinity(value))
            {
                writer.WriteStringValue("-Infinity");
            }
            else if (single)
            {
                writer.WriteNumberValue((float)value);
            }
            else
            {
                writer.WriteNumberValue(value);
            }
        }

        public static SFSDataType ElementTypeOf(SFSDataType arrayType)
        {
            switch (arrayType)
            {
                case SFSDataType.BOOL_ARRAY: return SFSDataType.BOOL;
                case SFSDataType.BYTE_ARRAY: return SFSDataType.BYTE;
                case SFSDataType.SHORT_ARRAY: return SFSDataType.SHORT;
                case SFSDataType.INT_ARRAY: return SFSDataType.INT;
                case SFSDataType.LONG_ARRAY: return SFSDataType.LONG;
                case SFSDataType.FLOAT_ARRAY: return SFSDataType.FLOAT;
                case SFSDataType.DOUBLE_ARRAY: return SFSDataType.DOUBLE;
                case SFSDataType.UTF_STRING_ARRAY: return SFSDataType.UTF_STRING;
                default: throw new ArgumentException("Sfs2X: " + arrayType + " is not a primitive array type");
            }
        }

        // ---- reading the typed form -----------------------------------------------------------------------

        public static SFSObject ReadTypedObject(JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("Sfs2X typed JSON: an SFSObject must be a JSON object, not " + element.ValueKind);
            }
            SFSObject obj = new SFSObject();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                obj.Put(property.Name, ReadTypedValue(property.Value));
            }
            return obj;
        }

        public static SFSArray ReadTypedArray(JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Array)
            {
                throw new FormatException("Sfs2X typed JSON: an SFSArray must be a JSON array, not " + element.ValueKind);
            }
            SFSArray arr = new SFSArray();
            foreach (JsonElement item in element.EnumerateArray())
            {
                arr.Add(ReadTypedValue(item));
            }
            return arr;
        }

        public static SFSDataWrapper ReadTypedValue(JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Array || element.GetArrayLength() < 1 || element[0].ValueKind != JsonValueKind.String)
            {
                throw new FormatException("Sfs2X typed JSON: a value must be [\"tag\", value], got " + element.GetRawText());
            }
            string tag = element[0].GetString();
            SFSDataType type;
            if (!TypesByTag.TryGetValue(tag, out type))
            {
                throw new FormatException("Sfs2X typed JSON: unknown type tag \"" + tag + "\"");
            }
            if (element.GetArrayLength() < 2 || element[1].ValueKind == JsonValueKind.Null)
            {
                if (type != SFSDataType.NULL && !SFSDataConvert.IsReferenceType(type))
                {
                    throw new FormatException("Sfs2X typed JSON: a " + tag + " value is missing in " + element.GetRawText());
                }
                return new SFSDataWrapper(type, null);
            }
            return new SFSDataWrapper(type, ReadTypedData(type, element[1]));
        }

        private static object ReadTypedData(SFSDataType type, JsonElement value)
        {
            switch (type)
            {
                case SFSDataType.NULL: return null;
                case SFSDataType.BOOL: return ReadBool(value);
                case SFSDataType.BYTE: return unchecked((byte)ReadInteger(value));
                case SFSDataType.SHORT: return unchecked((short)ReadInteger(value));
                case SFSDataType.INT: return unchecked((int)ReadInteger(value));
                case SFSDataType.LONG: return ReadInteger(value);
                case SFSDataType.FLOAT: return (float)ReadFloating(value);
                case SFSDataType.DOUBLE: return ReadFloating(value);
                case SFSDataType.UTF_STRING: return ReadString(value);
                case SFSDataType.SFS_OBJECT: return ReadTypedObject(value);
                case SFSDataType.SFS_ARRAY: return ReadTypedArray(value);
                default:
                    if (value.ValueKind != JsonValueKind.Array)
                    {
                        throw new FormatException("Sfs2X typed JSON: a " + TagOf(type) + " value must be a JSON array, got " + value.GetRawText());
                    }
                    SFSDataType elementType = ElementTypeOf(type);
                    List<object> items = new List<object>();
                    foreach (JsonElement item in value.EnumerateArray())
                    {
                        items.Add(item.ValueKind == JsonValueKind.Null && elementType == SFSDataType.UTF_STRING
                            ? null
                            : ReadTypedData(elementType, item));
                    }
                    // Coerce (in the wrapper's constructor) turns the list into the right CLR array
                    return SFSDataConvert.Coerce(type, items.ToArray());
            }
        }

        private static bool ReadBool(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: throw new FormatException("Sfs2X typed JSON: expected true/false, got " + value.GetRawText());
            }
        }

        private static long ReadInteger(JsonElement value)
        {
            if (value.ValueKind == JsonValueKind.Number)
            {
                long integer;
                if (value.TryGetInt64(out integer))
                {
                    return integer;
                }
                return SFSDataConvert.ToInt64(value.GetDouble(), "integer");
            }
            if (value.ValueKind == JsonValueKind.String)
            {
                long parsed;
                if (long.TryParse(value.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                {
                    return parsed;
                }
            }
            throw new FormatException("Sfs2X typed JSON: expected an integer, got " + value.GetRawText());
        }

        private static double ReadFloating(JsonElement value)
        {
            if (value.ValueKind == JsonValueKind.Number)
            {
                return value.GetDouble();
            }
            if (value.ValueKind == JsonValueKind.String)
            {
                string text = value.GetString();
                switch (text)
                {
                    case "NaN": return double.NaN;
                    case "Infinity": return double.PositiveInfinity;
                    case "-Infinity": return double.NegativeInfinity;
                }
                double parsed;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                {
                    return parsed;
                }
            }
            throw new FormatException("Sfs2X typed JSON: expected a number, got " + value.GetRawText());
        }

        private static string ReadString(JsonElement value)
        {
            if (value.ValueKind != JsonValueKind.String)
            {
                throw new FormatException("Sfs2X typed JSON: expected a string, got " + value.GetRawText());
            }
            return value.GetString();
        }

        // ---- reading plain JSON ---------------------------------------------------------------------------

        public static SFSObject ReadPlainObject(JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("Sfs2X: JSON data for an SFSObject must be a JSON object, not " + element.ValueKind);
            }
            SFSObject obj = new SFSObject();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                obj.Put(property.Name, ReadPlainValue(property.Value));
            }
            return obj;
        }

        public static SFSArray ReadPlainArray(JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Array)
            {
                throw new FormatException("Sfs2X: JSON data for an SFSArray must be a JSON array, not " + element.ValueKind);
            }
            SFSArray arr = new SFSArray();
            foreach (JsonElement item in element.EnumerateArray())
            {
                arr.Add(ReadPlainValue(item));
            }
            return arr;
        }

        /// <summary>Plain JSON → typed entry: integers → INT if they fit, else LONG; other numbers → DOUBLE.</summary>
        public static SFSDataWrapper ReadPlainValue(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return new SFSDataWrapper(SFSDataType.NULL, null);
                case JsonValueKind.True:
                    return new SFSDataWrapper(SFSDataType.BOOL, true);
                case JsonValueKind.False:
                    return new SFSDataWrapper(SFSDataType.BOOL, false);
                case JsonValueKind.String:
                    return new SFSDataWrapper(SFSDataType.UTF_STRING, value.GetString());
                case JsonValueKind.Number:
                    int small;
                    if (value.TryGetInt32(out small))
                    {
                        return new SFSDataWrapper(SFSDataType.INT, small);
                    }
                    long big;
                    if (value.TryGetInt64(out big))
                    {
                        return new SFSDataWrapper(SFSDataType.LONG, big);
                    }
                    return new SFSDataWrapper(SFSDataType.DOUBLE, value.GetDouble());
                case JsonValueKind.Object:
                    return new SFSDataWrapper(SFSDataType.SFS_OBJECT, ReadPlainObject(value));
                case JsonValueKind.Array:
                    return new SFSDataWrapper(SFSDataType.SFS_ARRAY, ReadPlainArray(value));
                default:
                    throw new FormatException("Sfs2X: unexpected JSON " + value.ValueKind);
            }
        }
    }
}
