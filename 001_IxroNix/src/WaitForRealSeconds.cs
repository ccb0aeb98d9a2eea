using UnityEngine;

/// <summary>
/// Yield instruction that waits the given seconds of real time, so it also ends while
/// Time.timeScale is 0.
/// </summary>
public class WaitForRealSeconds : CustomYieldInstruction
{
    private float endTime;

    public WaitForRealSeconds(float seconds)
    {
        endTime = Time.realtimeSinceStartup + seconds;
    }

    public override bool keepWaiting
    {
        get { return Time.realtimeSinceStartup < endTime; }
    }
}
