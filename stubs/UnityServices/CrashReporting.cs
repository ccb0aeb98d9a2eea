// Stands in for Unity Performance Reporting (UnityEngine.CrashLog.CrashReporting): nothing is sent;
// Init records the project id, which tests can read back.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static string ProjectId { get; private set; }

        public static void Init(string cloudProjectId, string appVersion, string userMetadata)
        {
            ProjectId = cloudProjectId;
        }
    }
}
