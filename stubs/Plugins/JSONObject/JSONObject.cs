// Stand-in for the free "JSONObject" Unity asset (global namespace): the parse tree that src reads
// (list, keys, str, n, i, b), with the parsing handed to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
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

    private JSONObject()
    {
    }

    /// <summary>Parses the text; invalid JSON gives a NULL object with an empty list. The depth and
    /// strictness options are taken as the project passes them (no limit, not strict).</summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(str ?? string.Empty, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                Fill(this, doc.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    public IEnumerator GetEnumerator()
    {
        return list.GetEnumerator();
    }

    private static void Fill(JSONObject target, JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                target.type = Type.OBJECT;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    target.keys.Add(property.Name);
                    target.list.Add(Child(property.Value));
                }
                break;
            case JsonValueKind.Array:
                target.type = Type.ARRAY;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    target.list.Add(Child(item));
                }
                break;
            case JsonValueKind.String:
                target.type = Type.STRING;
                target.str = element.GetString();
                break;
            case JsonValueKind.Number:
                target.type = Type.NUMBER;
                target.n = (float)element.GetDouble();
                long whole;
                target.i = element.TryGetInt64(out whole) ? whole : (long)element.GetDouble();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                target.type = Type.BOOL;
                target.b = element.GetBoolean();
                break;
            default:
                target.type = Type.NULL;
                break;
        }
    }

    private static JSONObject Child(JsonElement element)
    {
        JSONObject child = new JSONObject();
        Fill(child, element);
        return child;
    }
}
