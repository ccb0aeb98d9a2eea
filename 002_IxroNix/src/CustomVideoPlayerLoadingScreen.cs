using UnityEngine;
using System.Collections;

/// <summary>
/// Used to show a loading screen in front of the custom video player canvas.
/// </summary>
public class CustomVideoPlayerLoadingScreen : MonoBehaviour
{
    [SerializeField] CanvasGroup canvasGroup;

    [SerializeField] float animFadeTime = 0.5f;

    [SerializeField] AnimationCurve fadeAnimCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

    float animT;
    float usedT;
    Coroutine fadeRoutine;

    [SerializeField] UnityEngine.Events.UnityEvent onShowDone = new UnityEngine.Events.UnityEvent();
    [SerializeField] UnityEngine.Events.UnityEvent onHideDone = new UnityEngine.Events.UnityEvent();

    public UnityEngine.Events.UnityEvent OnShowDone
    {
        get { return onShowDone; }
    }
    public UnityEngine.Events.UnityEvent OnHideDone
    {
        get { return onHideDone; }
    }

    /// <summary>
    /// A running fade is stopped when a new one starts, so only one fade drives animT and the alpha.
    /// </summary>
    public void ShowLoading()
    {
        if (fadeRoutine != null) StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(FadeAnimRoutine(true));
    }

    public void HideLoading()
    {
        if (fadeRoutine != null) StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(FadeAnimRoutine(false));
    }

    /// <summary>
    /// Alpha follows the curve, and fading out uses 1 minus the curve. The done event fires on the
    /// frame animT reaches 1, after the final alpha is set.
    /// </summary>
    IEnumerator FadeAnimRoutine(bool fadeIn)
    {
        // Each call restarts from 0, so alpha jumps to the start of the curve.
        animT = 0;

        while (true)
        {
            usedT = fadeAnimCurve.Evaluate(animT);

            canvasGroup.alpha = fadeIn ? usedT : (1.0f - usedT);

            if (animT >= 1.0f)
            {
                if (fadeIn)
                {
                    onShowDone.Invoke();
                }
                else
                {
                    onHideDone.Invoke();
                }

                break;
            }

            // animFadeTime 0.5 advances animT by 2 per second, so a fade takes about half a
            // second.
            animT += Time.deltaTime * (1.0f / animFadeTime);
            animT = Mathf.Clamp(animT, 0.0f, 1.0f);

            yield return null;
        }
    }

}
