// Stand-in for the engine's UnityEngine.Time: a fixed step of 1/30 s a frame, so runs are fast and repeatable.
// Game time (time, deltaTime) is scaled by timeScale; unscaled and real time are not.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 30f;
        internal static double s_Time;
        static double s_Unscaled;
        static float s_DeltaTime = Step;
        static float s_TimeScale = 1f;
        static float s_FixedDeltaTime = 0.02f;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value; }
        }

        internal static void Advance()
        {
            s_DeltaTime = Step * s_TimeScale;
            s_Time += s_DeltaTime;
            s_Unscaled += Step;
        }

        internal static void ResetClock()
        {
            s_Time = 0;
            s_Unscaled = 0;
            s_DeltaTime = Step;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
