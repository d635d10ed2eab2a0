// Stand-in for Unity's PlayerPrefs: typed key/value pairs kept in "PlayerPrefs.json" under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private enum Kind
        {
            Int,
            Float,
            String
        }

        private struct Entry
        {
            public Kind kind;
            public int intValue;
            public float floatValue;
            public string stringValue;
        }

        private static readonly object gate = new object();
        private static Dictionary<string, Entry> entries;
        private static string loadedFrom;

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate)
            {
                Entry e;
                if (Current().TryGetValue(key, out e) && e.kind == Kind.Int)
                {
                    return e.intValue;
                }
                return defaultValue;
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (gate)
            {
                Entry e;
                if (Current().TryGetValue(key, out e) && e.kind == Kind.Float)
                {
                    return e.floatValue;
                }
                return defaultValue;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (gate)
            {
                Entry e;
                if (Current().TryGetValue(key, out e) && e.kind == Kind.String)
                {
                    return e.stringValue;
                }
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, new Entry { kind = Kind.Int, intValue = value });
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, new Entry { kind = Kind.Float, floatValue = value });
        }

        public static void SetString(string key, string value)
        {
            Set(key, new Entry { kind = Kind.String, stringValue = value ?? string.Empty });
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Current().ContainsKey(CheckKey(key));
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                if (Current().Remove(CheckKey(key)))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Current().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Current();
                Write();
            }
        }

        // Forgets what is held in memory; the next access reads the file again (UnityHost.AppSettings.Reload).
        internal static void ReloadFromDisk()
        {
            lock (gate)
            {
                entries = null;
                loadedFrom = null;
            }
        }

        private static void Set(string key, Entry entry)
        {
            lock (gate)
            {
                Current()[CheckKey(key)] = entry;
                Write();
            }
        }

        private static string CheckKey(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            return key;
        }

        // The entries of the current persistentDataPath, read from its file when the folder changed or nothing is loaded yet.
        private static Dictionary<string, Entry> Current()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (entries == null || loadedFrom != path)
            {
                entries = Read(path);
                loadedFrom = path;
            }
            return entries;
        }

        private static Dictionary<string, Entry> Read(string path)
        {
            Dictionary<string, Entry> result = new Dictionary<string, Entry>(StringComparer.Ordinal);
            if (!File.Exists(path))
            {
                return result;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(path)))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        return result;
                    }
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        Entry e;
                        if (TryReadEntry(p.Value, out e))
                        {
                            result[p.Name] = e;
                        }
                    }
                }
            }
            catch (JsonException ex)
            {
                UnityHost.Engine.Print("PlayerPrefs: could not read " + path + ": " + ex.Message);
            }
            catch (IOException ex)
            {
                UnityHost.Engine.Print("PlayerPrefs: could not read " + path + ": " + ex.Message);
            }
            return result;
        }

        private static bool TryReadEntry(JsonElement element, out Entry entry)
        {
            entry = new Entry();
            JsonElement type;
            JsonElement value;
            if (element.ValueKind != JsonValueKind.Object
                || !element.TryGetProperty("type", out type) || type.ValueKind != JsonValueKind.String
                || !element.TryGetProperty("value", out value))
            {
                return false;
            }
            switch (type.GetString())
            {
                case "int":
                    int i;
                    if (value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out i))
                    {
                        entry.kind = Kind.Int;
                        entry.intValue = i;
                        return true;
                    }
                    return false;
                case "float":
                    double d;
                    if (value.ValueKind == JsonValueKind.Number && value.TryGetDouble(out d))
                    {
                        entry.kind = Kind.Float;
                        entry.floatValue = (float)d;
                        return true;
                    }
                    if (value.ValueKind == JsonValueKind.String)
                    {
                        // NaN and the infinities have no JSON number form.
                        float f;
                        if (float.TryParse(value.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f))
                        {
                            entry.kind = Kind.Float;
                            entry.floatValue = f;
                            return true;
                        }
                    }
                    return false;
                case "string":
                    if (value.ValueKind == JsonValueKind.String)
                    {
                        entry.kind = Kind.String;
                        entry.stringValue = value.GetString();
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        private static void Write()
        {
            string path = loadedFrom;
            if (path == null)
            {
                return;
            }
            MemoryStream buffer = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(buffer, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, Entry> pair in entries)
                {
                    w.WriteStartObject(pair.Key);
                    switch (pair.Value.kind)
                    {
                        case Kind.Int:
                            w.WriteString("type", "int");
                            w.WriteNumber("value", pair.Value.intValue);
                            break;
                        case Kind.Float:
                            w.WriteString("type", "float");
                            float f = pair.Value.floatValue;
                            if (float.IsNaN(f) || float.IsInfinity(f))
                            {
                                w.WriteString("value", f.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                w.WriteNumber("value", f);
                            }
                            break;
                        default:
                            w.WriteString("type", "string");
                            w.WriteString("value", pair.Value.stringValue);
                            break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            string dir = Path.GetDirectoryName(path);
            Directory.CreateDirectory(dir);
            string temp = path + ".tmp";
            File.WriteAllBytes(temp, buffer.ToArray());
            File.Move(temp, path, true);
        }
    }
}
