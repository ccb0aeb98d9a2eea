/*
 * Release configuration asset, loaded at runtime by name from Resources.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ReleaseSettings", menuName = "IxroNix/ReleaseSettings")]
public class ReleaseSettings : ScriptableObject {
    [SerializeField]
    private string crashReportingId = "YOUR_CRASH_REPORTING_ID";

    public string CrashReportingId { get { return crashReportingId; } }

    public static ReleaseSettings GetReleaseSettings() {
        // Returns null when no asset named ReleaseSettings exists under a Resources folder.
        return Resources.Load<ReleaseSettings>("ReleaseSettings");
    }
}
