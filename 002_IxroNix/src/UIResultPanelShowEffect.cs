/*
 * Plays a staged reveal each time the object is enabled: an optional background fade, a fade of
 * the content backdrop, growth of the backdrop's height, then a fade of the main content, each
 * awaited in turn. Main content stays non-interactive until the sequence ends, when OnShowDone
 * fires.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using IxroNix;

public class UIResultPanelShowEffect : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup background;
    [SerializeField]
    private RectTransform contentBG;
    [SerializeField]
    private CanvasGroup mainContent;
    [SerializeField]
    private float backgroundFadeTime;
    [SerializeField]
    private float contentBGFadeTime;
    [SerializeField]
    private float contentBGOpenTime;
    [SerializeField]
    private float mainContentFadeTime;
    [SerializeField]
    private float contentBGOpenHeight;
    [SerializeField]
    private Easing.Mode contentBGOpenEasingMode;

    private UnityEvent onShowDone = new UnityEvent();
    public UnityEvent OnShowDone { get { return onShowDone; } }

    public float TotalFadeTime
    {
        // Sum of all four stage durations, e.g. 0.2 + 0.3 + 0.4 + 0.3 = 1.2; the background stage
        // is counted even when no background is assigned.
        get { return backgroundFadeTime + contentBGFadeTime + contentBGOpenTime + mainContentFadeTime; }
    }
    private void OnEnable()
    {
        StartCoroutine(DoEffect());
        // Reset to interactive only at the end of DoEffect.
        mainContent.interactable = false;
    }

    private IEnumerator DoEffect()
    {
        if (background != null)
        {
            background.alpha = 0f;
        }
        // Collapses the backdrop to zero height, keeping its width, so it can grow back to
        // contentBGOpenHeight.
        contentBG.sizeDelta = new Vector2(contentBG.sizeDelta.x, 0f);
        contentBG.GetComponent<CanvasGroup>().alpha = 0f;
        mainContent.alpha = 0f;
        if (background != null)
        {
            yield return new WaitForTween(TweenTG.Tween(background, 0f, 1f, -backgroundFadeTime, Easing.Mode.SineInOut));

        }
        yield return new WaitForTween(TweenTG.Tween(contentBG.GetComponent<CanvasGroup>(), 0f, 1f, -contentBGFadeTime, Easing.Mode.SineInOut));
        yield return new WaitForTween(TweenTG.Tween(contentBG, RectTransformVector2.SizeDelta, Axis2.Y, 0f, contentBGOpenHeight, -contentBGOpenTime, contentBGOpenEasingMode));
        yield return new WaitForTween(TweenTG.Tween(mainContent.GetComponent<CanvasGroup>(), 0f, 1f, -mainContentFadeTime, Easing.Mode.SineInOut));
        mainContent.interactable = true;
        onShowDone.Invoke();
    }
}
