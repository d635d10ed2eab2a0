// Stand-in for the free "JSONObject" Unity asset (global namespace): a JSON tree whose parsing is done by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject : IEnumerable
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public float n;
    public long i;
    public bool b;

    // Set when a NUMBER was written without fraction or exponent, so that ToString gives i back exactly.
    private bool integral;

    public JSONObject()
    {
    }

    /// <summary>
    /// Parses <paramref name="str"/>. A negative <paramref name="maxDepth"/> means no depth limit; levels below a
    /// non-negative limit are kept as their raw JSON text when <paramref name="storeExcessLevels"/> is set and
    /// dropped (NULL) otherwise. Unless <paramref name="strict"/>, comments and trailing commas are allowed.
    /// Text that is not JSON gives a NULL object with an empty list.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        JsonDocumentOptions options = new JsonDocumentOptions
        {
            AllowTrailingCommas = !strict,
            CommentHandling = strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip,
            MaxDepth = 0
        };
        try
        {
            using (JsonDocument document = JsonDocument.Parse(str, options))
            {
                Fill(this, document.RootElement, 0, maxDepth, storeExcessLevels);
            }
        }
        catch (JsonException)
        {
            Clear(this);
        }
        catch (ArgumentException)
        {
            Clear(this);
        }
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    public int Count
    {
        get { return list.Count; }
    }

    /// <summary>The value of field <paramref name="key"/> of an object, or null when there is none.</summary>
    public JSONObject this[string key]
    {
        get
        {
            int index = keys.IndexOf(key);
            return index >= 0 && index < list.Count ? list[index] : null;
        }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    public bool HasField(string key)
    {
        return type == Type.OBJECT && keys.Contains(key);
    }

    public IEnumerator GetEnumerator()
    {
        return list.GetEnumerator();
    }

    /// <summary>The value as JSON text.</summary>
    public override string ToString()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private void Write(Utf8JsonWriter writer)
    {
        switch (type)
        {
            case Type.STRING:
                writer.WriteStringValue(str ?? string.Empty);
                break;
            case Type.NUMBER:
                if (integral)
                {
                    writer.WriteNumberValue(i);
                }
                else
                {
                    writer.WriteNumberValue(n);
                }
                break;
            case Type.BOOL:
                writer.WriteBooleanValue(b);
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (JSONObject item in list)
                {
                    WriteChild(writer, item);
                }
                writer.WriteEndArray();
                break;
            case Type.OBJECT:
                writer.WriteStartObject();
                for (int index = 0; index < list.Count && index < keys.Count; index++)
                {
                    writer.WritePropertyName(keys[index]);
                    WriteChild(writer, list[index]);
                }
                writer.WriteEndObject();
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }

    private static void WriteChild(Utf8JsonWriter writer, JSONObject child)
    {
        if (child == null)
        {
            writer.WriteNullValue();
        }
        else
        {
            child.Write(writer);
        }
    }

    private static void Clear(JSONObject target)
    {
        target.type = Type.NULL;
        target.list.Clear();
        target.keys.Clear();
        target.str = null;
        target.n = 0f;
        target.i = 0L;
        target.b = false;
        target.integral = false;
    }

    private static void Fill(JSONObject target, JsonElement element, int depth, int maxDepth, bool storeExcessLevels)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                target.type = Type.OBJECT;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    target.keys.Add(property.Name);
                    target.list.Add(Child(property.Value, depth + 1, maxDepth, storeExcessLevels));
                }
                break;
            case JsonValueKind.Array:
                target.type = Type.ARRAY;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    target.list.Add(Child(item, depth + 1, maxDepth, storeExcessLevels));
                }
                break;
            case JsonValueKind.String:
                target.type = Type.STRING;
                target.str = element.GetString();
                break;
            case JsonValueKind.Number:
                target.type = Type.NUMBER;
                double value = element.GetDouble();
                target.n = (float)value;
                long whole;
                if (element.TryGetInt64(out whole))
                {
                    target.i = whole;
                    target.integral = true;
                }
                else if (value >= long.MinValue && value <= long.MaxValue)
                {
                    target.i = (long)value;
                }
                else
                {
                    target.i = value < 0 ? long.MinValue : long.MaxValue;
                }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                target.type = Type.BOOL;
                target.b = element.ValueKind == JsonValueKind.True;
                break;
            default:
                target.type = Type.NULL;
                break;
        }
    }

    private static JSONObject Child(JsonElement element, int depth, int maxDepth, bool storeExcessLevels)
    {
        JSONObject child = new JSONObject();
        bool container = element.ValueKind == JsonValueKind.Object || element.ValueKind == JsonValueKind.Array;
        if (maxDepth >= 0 && container && depth > maxDepth)
        {
            if (storeExcessLevels)
            {
                child.type = Type.STRING;
                child.str = element.GetRawText();
            }
            return child;
        }
        Fill(child, element, depth, maxDepth, storeExcessLevels);
        return child;
    }
}
