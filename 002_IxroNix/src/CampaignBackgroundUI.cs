/*
 * Animates two background pieces in and out with a staggered start. The top piece starts first,
 * the bottom follows 0.25 s later, and the coroutine then waits for both tweens. Tween ids are
 * kept so the IsTopTweening and IsBtmTweening flags can report progress and each new transition
 * can stop any running one first.
 */
using UnityEngine;
using IxroNix;
using System.Collections;

public class CampaignBackgroundUI : BasePanelUI
{
    [SerializeField]
    private AnimatedElementUI top = default;

    [SerializeField]
    private AnimatedElementUI bottom = default;

    /// <summary>
    /// Holds the running tween id, or -1 when idle. It is reset only after the coroutine has
    /// finished waiting on that tween.
    /// </summary>
    private int topTween = -1;
    public bool IsTopTweening { get { return topTween >= 0; } }


    private int btmTween = -1;
    public bool IsBtmTweening { get { return btmTween >= 0; } }

    private void Awake()
    {
        // Both elements are set up in Awake, before any tween can start.
        top.Setup();
        bottom.Setup();
    }

    protected override IEnumerator TweenInPanel()
    {
        TweenTG.Stop(topTween);
        TweenTG.Stop(btmTween);

        topTween = top.StartTween(true);

        yield return new WaitForRealSeconds(0.25f);

        btmTween = bottom.StartTween(true);

        yield return new WaitForTween(topTween);
        topTween = -1;
        yield return new WaitForTween(btmTween);
        btmTween = -1;
    }

    protected override IEnumerator TweenOutPanel()
    {
        TweenTG.Stop(topTween);
        TweenTG.Stop(btmTween);

        topTween = top.StartTween(false);

        yield return new WaitForRealSeconds(0.25f);

        btmTween = bottom.StartTween(false);

        yield return new WaitForTween(topTween);
        topTween = -1;
        yield return new WaitForTween(btmTween);
        btmTween = -1;
    }

    protected override void OnTweenInBegin()
    {
        // Both pieces are snapped to their start positions when tweening in begins.
        top.SetToFromPosition();
        bottom.SetToFromPosition();
    }
}
