// Stand-in for the engine's UnityEngine.SceneManagement.Scene: a handle on a loaded scene. It is valid while that
// scene stays loaded; its root objects are the live root objects created while it was the active scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public bool IsValid()
        {
            return m_Handle != 0 && SceneManager.IsLoaded(m_Handle);
        }

        public string name { get { return SceneManager.NameOf(m_Handle); } }

        public int buildIndex { get { return SceneManager.BuildIndexOf(m_Handle); } }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            if (!IsValid()) return roots.ToArray();
            foreach (GameObject go in EngineHost.s_Objects)
                if (!go.m_Destroyed && go.m_Scene == m_Handle) roots.Add(go);
            return roots.ToArray();
        }
    }
}
