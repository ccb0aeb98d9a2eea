// Stand-in for the engine's UnityEngine.UI.MaskableGraphic (a Graphic a Mask can clip; no clipping is done).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
