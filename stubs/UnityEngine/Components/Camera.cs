// Stand-in for the engine's UnityEngine.Camera: field of view and viewport rectangle are stored; nothing renders.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Rect pixelRect { get; set; }
    }
}
