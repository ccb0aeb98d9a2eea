// Stand-in for the engine's UnityEngine.UI.CanvasUpdate (the stages of a canvas rebuild). No stage is named: no
// canvas is rebuilt here, and the code only takes the type as a parameter.
namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
    }
}
