// Stand-in for the engine's UnityEngine.UI.ICanvasElement (an element the canvas rebuilds).
namespace UnityEngine.UI
{
    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        void LayoutComplete();
        void GraphicUpdateComplete();
    }
}
