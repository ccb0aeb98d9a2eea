using IxroNix;
using UnityEngine;

/// <summary>
/// Yield instruction that waits while any tween of the group is running.
/// </summary>
public class WaitForTweenGroup : CustomYieldInstruction
{
    private TweenTGGroup group;

    public WaitForTweenGroup(TweenTGGroup group)
    {
        this.group = group;
    }

    public override bool keepWaiting
    {
        get { return group.IsValid(); }
    }
}
