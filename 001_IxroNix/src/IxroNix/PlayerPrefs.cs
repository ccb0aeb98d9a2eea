using System.Collections;
using System.Collections.Generic;

namespace IxroNix
{
    /// <summary>
    /// Cached front end for UnityEngine.PlayerPrefs. A value is read from the engine once and then
    /// kept; writes go to the cache and reach the engine on Flush, which PlayerPrefsManager calls
    /// every 30 seconds and on pause, focus loss and quit. Bools are stored as ints, 1 for true.
    /// </summary>
    public static class PlayerPrefs
    {
        static Hashtable values = new Hashtable();
        static HashSet<string> unsaved = new HashSet<string>();

        public static string GetString(string key)
        {
            if (!values.ContainsKey(key))
            {
                values[key] = UnityEngine.PlayerPrefs.GetString(key);
            }
            return (string)values[key];
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            if (!values.ContainsKey(key))
            {
                if (!UnityEngine.PlayerPrefs.HasKey(key))
                {
                    return defaultValue;
                }
                values[key] = UnityEngine.PlayerPrefs.GetInt(key);
            }
            return (int)values[key] == 1;
        }

        public static void SetBool(string key, bool value)
        {
            Set(key, value ? 1 : 0);
        }

        /// <summary>
        /// Writes every value set since the last flush to the engine and saves them to disk.
        /// </summary>
        public static void Flush()
        {
            foreach (string key in unsaved)
            {
                if (values[key] is int)
                {
                    UnityEngine.PlayerPrefs.SetInt(key, (int)values[key]);
                }
                else
                {
                    UnityEngine.PlayerPrefs.SetString(key, (string)values[key]);
                }
            }
            unsaved.Clear();
            UnityEngine.PlayerPrefs.Save();
        }

        /// <summary>
        /// While PlayerPrefsManager reports a shutdown (quit, pause or focus loss) it has already
        /// made its last flush, so a write then is flushed at once instead of waiting.
        /// </summary>
        static void Set(string key, object value)
        {
            values[key] = value;
            unsaved.Add(key);
            if (PlayerPrefsManager.isShuttingDown)
            {
                Flush();
            }
        }
    }
}
