// Stand-in for the engine's UnityEngine.Debug: each log call prints one line to standard output, prefixed by its
// level: "[Log] ", "[Warning] ", "[Error] ". Lines are not drawn.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock) Console.WriteLine("[" + level + "] " + text);
        }

        public static void Log(object message) { Write("Log", message); }
        public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args)); }

        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }

        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }

        /// <summary>How the engine reports an exception thrown by a script: an error line.</summary>
        internal static void LogException(Exception exception) { Write("Error", exception); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
