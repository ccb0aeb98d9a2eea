// Stand-in for the engine's UnityEngine.Canvas and RenderMode: settings are stored; nothing renders.
namespace UnityEngine
{
    /// <summary>No value is named: the mode is only copied from the canvas settings asset onto a canvas.</summary>
    public enum RenderMode
    {
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public bool pixelPerfect { get; set; }
    }
}
