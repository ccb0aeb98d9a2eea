// Stand-in for the engine's UnityEngine.Resources. Assets are read from the folders the host names
// (EngineHost.AddResourcesFolder): "X" is the file <folder>/X.json (the name's case does not matter). A TextAsset gets
// the file's text; a ScriptableObject type is created and filled from the JSON by JsonUtility's rules. Missing art
// (sprites, textures, clips, materials, mixer assets) comes back as a blank placeholder; a missing prefab or data
// asset is null, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<string> s_Folders = new List<string>();
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();

        internal static void Register(string path, Object asset)
        {
            s_Registered[path.ToLowerInvariant()] = asset;
        }

        internal static void AddFolder(string path)
        {
            string full = Path.GetFullPath(path);
            if (!s_Folders.Contains(full)) s_Folders.Add(full);
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
            s_Registered.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            foreach (string folder in s_Folders)
            {
                string dir = FindPath(folder, path, true);
                if (dir == null) continue;
                foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file);
                    T asset = FromFile(rel, file, typeof(T)) as T;
                    if (asset != null) found.Add(asset);
                }
            }
            return found.ToArray();
        }

        /// <summary>Done on the next frame, with the asset Load would give.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest();
            EngineHost.Later(() =>
            {
                request.m_Asset = Load(path, typeof(T));
                request.Complete();
            });
            return request;
        }

        static Object Load(string path, Type type)
        {
            if (path == null) return null;
            string key = type.FullName + "|" + path.ToLowerInvariant();
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
            if (s_Registered.TryGetValue(path.ToLowerInvariant(), out cached) && type.IsInstanceOfType(cached)) return cached;
            Object asset = null;
            foreach (string folder in s_Folders)
            {
                string file = FindPath(folder, path + ".json", false);
                if (file == null) continue;
                asset = FromFile(path, file, type);
                if (asset != null) break;
            }
            if (asset == null) asset = Placeholder(path, type);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        static Object FromFile(string path, string file, Type type)
        {
            Object asset = null;
            if (type.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllText(file));
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                asset = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            }
            if (asset != null) asset.name = Path.GetFileName(path);
            return asset;
        }

        /// <summary>A blank stand-in for art the game has no file for; null for prefabs, data and other types.</summary>
        static Object Placeholder(string path, Type type)
        {
            Object asset = null;
            if (typeof(Texture).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(Texture2D))) asset = new Texture2D(2, 2);
            else if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            else if (type == typeof(AudioClip) || type == typeof(Material) || type == typeof(Audio.AudioMixerGroup)
                     || type == typeof(Audio.AudioMixerSnapshot) || typeof(RuntimeAnimatorController).IsAssignableFrom(type))
                asset = (Object)Activator.CreateInstance(type, true);
            if (asset != null) asset.name = Path.GetFileName(path);
            return asset;
        }

        /// <summary>The file or folder at folder/relative, matching each part of the path without regard to case.</summary>
        static string FindPath(string folder, string relative, bool directory)
        {
            string exact = Path.Combine(folder, relative);
            if (directory ? Directory.Exists(exact) : File.Exists(exact)) return exact;
            string current = folder;
            string[] parts = relative.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(current)) return null;
                bool last = i == parts.Length - 1;
                IEnumerable<string> entries = last && !directory ? Directory.GetFiles(current) : Directory.GetDirectories(current);
                string match = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (match == null) return null;
                current = match;
            }
            return current;
        }
    }
}
