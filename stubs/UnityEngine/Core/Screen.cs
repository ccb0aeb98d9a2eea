// Stand-in for the engine's UnityEngine.Screen: a landscape 1920x1080 screen (the game's reference resolution).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }
}
