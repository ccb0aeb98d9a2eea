// Stand-ins for the engine's UnityEngine.AssetBundle, Caching and Hash128: no bundle is ever downloaded, so a bundle
// holds no assets, the cache is ready and holds no version, and a hash is the text it was parsed from.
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
        readonly string m_Text;

        Hash128(string text)
        {
            m_Text = text;
        }

        public static Hash128 Parse(string hashString)
        {
            return new Hash128(hashString);
        }

        public override string ToString() { return m_Text ?? "00000000000000000000000000000000"; }
    }
}
