/*
 * Panel whose tween-in just waits one frame, with no animation.
 */
using System.Collections;

public class SelectionRow : BasePanelUI
{
    protected override IEnumerator TweenInPanel()
    {
        yield return 1;
    }
}
