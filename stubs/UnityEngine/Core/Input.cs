// Stand-in for the engine's UnityEngine.Input and KeyCode: nothing is pressed unless the host says so. Press and
// Click (host side) make a key or mouse button go down during the next frame; a click's button comes up the frame
// after.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> s_ButtonsDown = new HashSet<int>();
        static readonly HashSet<int> s_ButtonsUp = new HashSet<int>();
        static readonly HashSet<int> s_ButtonsUpNext = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return s_ButtonsDown.Contains(button); }

        public static bool GetMouseButtonUp(int button) { return s_ButtonsUp.Contains(button); }

        /// <summary>Host side: the key goes down during the next frame.</summary>
        public static void Press(KeyCode key) { s_KeysDown.Add(key); }

        /// <summary>Host side: the mouse button goes down during the next frame and up during the one after.</summary>
        public static void Click(int button)
        {
            s_ButtonsDown.Add(button);
            s_ButtonsUpNext.Add(button);
        }

        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            s_ButtonsDown.Clear();
            s_ButtonsUp.Clear();
            s_ButtonsUp.UnionWith(s_ButtonsUpNext);
            s_ButtonsUpNext.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            s_ButtonsUp.Clear();
        }
    }
}
