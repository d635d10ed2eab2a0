// Stand-in for Unity's PlayerPrefs: typed key/value pairs kept in "PlayerPrefs.json" under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // The file is one JSON object: ints as numbers, strings as strings. Every change is written at once.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> entries;
        private static string loadedFrom;

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Current().TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Current().TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Current()[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            Current()[key] = value ?? string.Empty;
            Write();
        }

        public static void DeleteAll()
        {
            Current().Clear();
            Write();
        }

        // The entries of the current persistentDataPath, read from its file when the folder changed or nothing is loaded yet.
        private static Dictionary<string, object> Current()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (loadedFrom != path)
            {
                entries = new Dictionary<string, object>();
                if (File.Exists(path))
                {
                    foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
                    {
                        int i;
                        if (p.Value.ValueKind == JsonValueKind.String)
                        {
                            entries[p.Key] = p.Value.GetString();
                        }
                        else if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out i))
                        {
                            entries[p.Key] = i;
                        }
                    }
                }
                loadedFrom = path;
            }
            return entries;
        }

        private static void Write()
        {
            // Unity keeps changes in memory until PlayerPrefs.Save is called or the application
            // quits. Here each SetInt, SetString or DeleteAll rewrites the whole file.
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(entries));
        }
    }
}
