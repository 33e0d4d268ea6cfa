// Stand-in for the Unity engine (UnityEngine.PlayerPrefs), written from the project's callers.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    // Kept in memory and written by Save to PlayerPrefs.json in the data folder (EngineHost.DataPath),
    // so saved values are there again when the host restarts on the same folder. Each key holds one
    // int, float or string; reading it as another type gives the default.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static Dictionary<string, object> values;
        private static string loadedFrom;

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key)
        {
            return Get(key, "");
        }

        // The value stored under key when it is a T, else defaultValue.
        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            if (Values.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        // A null value is stored as "".
        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        /// <summary>
        /// Only this call writes the file; Unity also writes the prefs when the application quits,
        /// which this stub never does, so values not saved are lost at EngineHost.Reset or when
        /// DataPath changes.
        /// </summary>
        public static void Save()
        {
            JsonObject root = new JsonObject();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                JsonObject entry = new JsonObject();
                if (pair.Value is int)
                {
                    entry["type"] = "int";
                    entry["value"] = (int)pair.Value;
                }
                else if (pair.Value is float)
                {
                    entry["type"] = "float";
                    entry["value"] = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture);
                }
                else
                {
                    entry["type"] = "string";
                    entry["value"] = (string)pair.Value;
                }
                root[pair.Key] = entry;
            }
            Directory.CreateDirectory(EngineHost.DataPath);
            string path = Path.Combine(EngineHost.DataPath, FileName);
            string temp = path + ".tmp";
            File.WriteAllText(temp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, path, true);
        }

        // Drops the values in memory; the next call reads the file again (EngineHost.Reset).
        internal static void Reset()
        {
            values = null;
            loadedFrom = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                string dataPath = EngineHost.DataPath;
                // Unity keeps one store for the application, but here a changed
                // EngineHost.DataPath drops the values in memory and loads that folder's file on
                // the next access.
                if (values == null || loadedFrom != dataPath)
                {
                    values = Load(dataPath);
                    loadedFrom = dataPath;
                }
                return values;
            }
        }

        private static Dictionary<string, object> Load(string dataPath)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            string path = Path.Combine(dataPath, FileName);
            if (!File.Exists(path))
            {
                return result;
            }
            JsonObject root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            foreach (KeyValuePair<string, JsonNode> pair in root)
            {
                string type = (string)pair.Value["type"];
                JsonNode value = pair.Value["value"];
                if (type == "int")
                {
                    result[pair.Key] = (int)value;
                }
                else if (type == "float")
                {
                    result[pair.Key] = float.Parse((string)value, CultureInfo.InvariantCulture);
                }
                else
                {
                    result[pair.Key] = (string)value;
                }
            }
            return result;
        }
    }
}
