// Stand-in for the engine's UnityEngine.UI.VertexHelper: keeps the vertices and indices a graphic builds; nothing
// draws them.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        /// <summary>Four vertices, two triangles (0,1,2) and (2,3,0), as the engine does.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Vertices.Count;
            m_Vertices.AddRange(verts);
            m_Indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            int start = m_Vertices.Count;
            m_Vertices.AddRange(verts);
            foreach (int i in indices) m_Indices.Add(start + i);
        }
    }
}
