using IxroNix;
using UnityEngine;

/// <summary>
/// Yield instruction that waits while the tween is running. An id of -1, as returned for a
/// refused tween, does not wait at all.
/// </summary>
public class WaitForTween : CustomYieldInstruction
{
    private int tweenId;

    public WaitForTween(int tweenId)
    {
        this.tweenId = tweenId;
    }

    public override bool keepWaiting
    {
        get { return TweenTG.ValidID(tweenId); }
    }
}
