// Stand-ins for the engine's UnityEngine.AssetBundle, Caching and Hash128: no bundle is ever downloaded, so a bundle
// holds no assets, the cache is ready and holds no version, so a parsed hash is never read back.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal AssetBundle() { }

        public string[] GetAllAssetNames() { return new string[0]; }

        public Object LoadAsset(string name, Type type) { return null; }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }

        public static bool CleanCache() { return true; }

        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
    }

    public struct Hash128
    {
        public static Hash128 Parse(string hashString)
        {
            return new Hash128();
        }
    }
}
