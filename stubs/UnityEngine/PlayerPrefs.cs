// Stand-in for Unity's PlayerPrefs (UnityEngine): typed key/values kept in a JSON file in Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static Dictionary<string, string[]> values;   // key -> [type, value]
        static string loadedFrom;

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (values == null || loadedFrom != Application.persistentDataPath) Reload();
                return values;
            }
        }

        /// <summary>Reads the file of the current persistent folder again (EngineHost.Reset).</summary>
        internal static void Reload()
        {
            loadedFrom = Application.persistentDataPath;
            string path = Path.Combine(loadedFrom, FileName);
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
                : new Dictionary<string, string[]>();
        }

        public static void Save()
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonSerializer.Serialize(Values));
        }

        /// <summary>
        /// Every Set writes the file at once, where Unity keeps changes in memory until Save or
        /// quitting.
        /// </summary>
        static void Set(string key, string type, string value) { Values[key] = new[] { type, value }; Save(); }

        static string Get(string key, string type)
        {
            return Values.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;
        }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "string") ?? defaultValue;
        }
    }
}
