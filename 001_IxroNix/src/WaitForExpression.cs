using System;
using UnityEngine;

/// <summary>
/// Yield instruction that waits while the expression is true; it is checked once a frame, the
/// first time when yielded.
/// </summary>
public class WaitForExpression : CustomYieldInstruction
{
    private Func<bool> expression;

    public WaitForExpression(Func<bool> expression)
    {
        this.expression = expression;
    }

    public override bool keepWaiting
    {
        get { return expression(); }
    }
}
