// Stand-in for the engine's UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: the material is stored;
// nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
