// Stand-in for the engine's UnityEngine.GUI (immediate-mode debug buttons): nothing is shown, so nothing is pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}
