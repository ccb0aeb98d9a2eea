// Stand-in for the engine's UnityEngine.WWW: nothing can be downloaded. A request is done on the next frame: for a
// file:// path that exists it succeeds (a texture is a blank placeholder, an asset bundle an empty one); anything
// else ends with an error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        bool m_Done;
        string m_Error;

        public WWW(string url)
        {
            m_Url = url;
            EngineHost.Later(Finish);
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url);
        }

        void Finish()
        {
            string path = null;
            if (m_Url != null && m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                path = Uri.UnescapeDataString(m_Url.Substring("file://".Length));
            if (path == null || !File.Exists(path)) m_Error = "Cannot connect to destination host";
            m_Done = true;
        }

        public override bool keepWaiting { get { return !m_Done; } }

        public bool isDone { get { return m_Done; } }

        public float progress { get { return m_Done ? 1f : 0f; } }

        public string error { get { return m_Error; } }

        public Texture2D texture
        {
            get { return m_Done ? new Texture2D(m_Error == null ? 2 : 8, m_Error == null ? 2 : 8) : null; }
        }

        public AssetBundle assetBundle
        {
            get { return m_Done && m_Error == null ? new AssetBundle { name = Path.GetFileNameWithoutExtension(m_Url) } : null; }
        }

        public void Dispose() { }
    }
}
