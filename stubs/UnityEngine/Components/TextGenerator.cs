// Stand-in for the engine's UnityEngine.TextGenerator and its settings: there is no font to lay out, so a
// generator holds no vertices and no lines.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        public IList<UIVertex> verts { get { return new UIVertex[0]; } }
        public IList<UILineInfo> lines { get { return new UILineInfo[0]; } }

        /// <summary>Generates nothing (no font): false, as the engine answers when it cannot generate.</summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            return false;
        }
    }
}
