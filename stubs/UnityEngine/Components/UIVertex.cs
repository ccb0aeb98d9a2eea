// Stand-in for the engine's UnityEngine.UIVertex and UILineInfo (UI mesh data).
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;

        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, color = Color.white, uv0 = Vector2.zero };
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }
}
