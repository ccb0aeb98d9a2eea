// Stand-in for the engine's UnityEngine.Input and KeyCode: there is no keyboard, mouse or touch screen, so no key or
// button is ever down.
namespace UnityEngine
{
    public enum KeyCode
    {
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return false; }

        public static bool GetMouseButtonDown(int button) { return false; }

        public static bool GetMouseButtonUp(int button) { return false; }
    }
}
