// Stand-in for the engine's UnityEngine.RectOffset (padding of a layout group; stored).
namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
    }
}
