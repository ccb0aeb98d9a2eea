// Stand-in for the engine's UnityEngine.PlayerPrefs: real, kept in PlayerPrefs.json under
// Application.persistentDataPath (IXRONIX_DATA_PATH points it elsewhere). Every change is written at once, so a run
// that simply ends keeps its prefs; Save writes too.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_File;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values != null && file == s_File) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(file))
                {
                    foreach (var pair in JObject.Parse(File.ReadAllText(file)))
                    {
                        JToken v = pair.Value;
                        // Only integer and string entries are read back; the engine's PlayerPrefs
                        // also keeps floats.
                        if (v.Type == JTokenType.Integer) s_Values[pair.Key] = (int)v;
                        else if (v.Type == JTokenType.String) s_Values[pair.Key] = (string)v;
                    }
                }
                return s_Values;
            }
        }

        internal static void Unload()
        {
            s_Values = null;
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // The file is rewritten on every change, unlike the engine, which keeps changes in
            // memory until Save or quit.
            Save();
        }

        public static string GetString(string key) { return Get(key, ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
