// Stand-in for the engine's UnityEngine.SceneManagement.SceneManager. There are no scene files: the host registers a
// builder per scene name that creates the scene's root objects. Loading a scene (single mode, the only one the game
// uses) destroys every root object not kept by DontDestroyOnLoad, then runs the builder (none registered: the scene
// loads empty and a warning is logged). LoadScene does this at once; LoadSceneAsync at the start of the next frame, when
// its operation becomes done.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        class SceneInfo
        {
            public string name;
            public int buildIndex;
            public bool loaded;
        }

        internal const int DontDestroyOnLoadHandle = -1;
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        static int s_NextHandle;
        static int s_Active;

        static SceneManager()
        {
            ResetScenes();
        }

        internal static int ActiveHandle { get { return s_Active; } }

        internal static void Register(string name, Action build)
        {
            s_Builders[name] = build;
            if (!s_BuildOrder.Contains(name)) s_BuildOrder.Add(name);
        }

        internal static void ResetScenes()
        {
            s_Builders.Clear();
            s_BuildOrder.Clear();
            s_Scenes.Clear();
            s_NextHandle = 1;
            s_Active = NewScene("");
        }

        static int NewScene(string name)
        {
            int handle = s_NextHandle++;
            s_Scenes[handle] = new SceneInfo { name = name, buildIndex = s_BuildOrder.IndexOf(name), loaded = true };
            return handle;
        }

        internal static bool IsLoaded(int handle)
        {
            SceneInfo info;
            return s_Scenes.TryGetValue(handle, out info) && info.loaded;
        }

        internal static string NameOf(int handle)
        {
            SceneInfo info;
            if (handle == DontDestroyOnLoadHandle) return "DontDestroyOnLoad";
            return s_Scenes.TryGetValue(handle, out info) ? info.name : null;
        }

        internal static int BuildIndexOf(int handle)
        {
            SceneInfo info;
            return s_Scenes.TryGetValue(handle, out info) ? info.buildIndex : -1;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        /// <summary>A loaded scene of that name; otherwise an invalid Scene.</summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (var pair in s_Scenes)
                if (pair.Value.loaded && pair.Value.name == name) return new Scene(pair.Key);
            return new Scene(0);
        }

        public static void LoadScene(string sceneName)
        {
            Load(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            EngineHost.Later(() =>
            {
                Load(sceneName);
                op.Complete();
            });
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(int sceneBuildIndex)
        {
            foreach (var pair in new List<KeyValuePair<int, SceneInfo>>(s_Scenes))
            {
                if (!pair.Value.loaded || pair.Value.buildIndex != sceneBuildIndex || sceneBuildIndex < 0) continue;
                Unload(pair.Key);
                return true;
            }
            return false;
        }

        static void Load(string sceneName)
        {
            foreach (var pair in new List<KeyValuePair<int, SceneInfo>>(s_Scenes))
                if (pair.Value.loaded) Unload(pair.Key);
            s_Active = NewScene(sceneName);
            try
            {
                Action build;
                if (s_Builders.TryGetValue(sceneName, out build)) build();
                else Debug.LogWarning("Scene '" + sceneName + "' has no registered builder; it loads empty.");
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Unload(int handle)
        {
            foreach (GameObject go in EngineHost.s_Objects.ToArray())
                if (go.m_Scene == handle) EngineHost.DestroyNow(go);
            s_Scenes[handle].loaded = false;
        }
    }
}
