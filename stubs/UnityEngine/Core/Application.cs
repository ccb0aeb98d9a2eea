// Stand-in for the engine's UnityEngine.Application and RuntimePlatform: playing, an Android build of version 1.0.0.
// persistentDataPath is a folder under the user's local data, or the folder named by IXRONIX_DATA_PATH. LoadLevel
// loads a scene as SceneManager.LoadScene does.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }

        public static string version { get { return "1.0.0"; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("IXRONIX_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return env;
                string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(local)) local = Path.GetTempPath();
                return Path.Combine(local, "IxroNix");
            }
        }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name)
        {
            SceneManager.LoadScene(name);
        }

        [Obsolete("Use SceneManager.GetActiveScene().name")]
        public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
    }
}
