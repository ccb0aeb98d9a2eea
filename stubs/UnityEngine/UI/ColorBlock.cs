// Stand-in for the engine's UnityEngine.UI.ColorBlock (the tints a Selectable shows by state; stored only).
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color disabledColor { get; set; }
    }
}
