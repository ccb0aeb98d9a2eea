// Stand-in for the engine's UnityEngine.GUI (immediate-mode debug buttons): nothing is drawn; a button returns true in
// the frame's OnGUI pass when the host has pressed its label (EngineHost.PressGUIButton).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly HashSet<string> s_Pressed = new HashSet<string>();
        internal static bool s_InPass;

        public static bool Button(Rect position, string text)
        {
            return s_InPass && s_Pressed.Contains(text);
        }
    }
}
