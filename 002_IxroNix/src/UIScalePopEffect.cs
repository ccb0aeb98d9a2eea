/*
 * Pulses a RectTransform's scale: it eases from the current scale up by deltaScale over half of
 * effectTime, then back down over the other half. Unscaled time drives it, so the game's time
 * scale does not affect it. Calling Do again stops a running pulse, restores the stored base scale
 * and starts over.
 */
using UnityEngine;
using System.Collections;
using IxroNix;

public class UIScalePopEffect : MonoBehaviour
{
    public bool triggerOnStart;
    public Easing.Mode easingModeIn;
    public Easing.Mode easingModeOut;
    public Vector3 deltaScale = Vector3.zero;
    public float effectTime = 0.5f;
    private RectTransform transformRef;
    private Coroutine popRoutine;
    private Vector3 popBaseScale;
    private void Start()
    {
        transformRef = transform as RectTransform;
        if (triggerOnStart)
        {
            Do();
        }
    }

    public void Do()
    {
        if (popRoutine != null)
        {
            StopCoroutine(popRoutine);
            // Restores the base scale so that a restarted pulse doesn't take a mid-pulse scale as
            // its new base.
            transformRef.localScale = popBaseScale;
        }
        popRoutine = StartCoroutine(DoRoutine());
    }

    private IEnumerator DoRoutine()
    {
        popBaseScale = transformRef.localScale;
        Vector3 baseScale = popBaseScale;
        var timer = 0f;
        // E.g. effectTime 0.5 gives 0.25 s growing and 0.25 s shrinking.
        var halfTime = effectTime * 0.5f;
        var t = 0f;
        var tempScale = Vector3.zero;
        while (timer < halfTime)
        {
            t = timer / halfTime;
            tempScale = EasingUtility.Interpolate(Vector3.zero, deltaScale, t, easingModeIn);
            transformRef.localScale = baseScale + tempScale;
            timer += Time.unscaledDeltaTime;

            yield return null;
        }

        timer = 0f;
        while (timer < halfTime)
        {
            t = timer / halfTime;
            tempScale = EasingUtility.Interpolate(deltaScale, Vector3.zero, t, easingModeOut);
            transformRef.localScale = baseScale + tempScale;
            timer += Time.unscaledDeltaTime;

            yield return null;
        }

        // Snaps to the exact base scale, since the last frame's t stays below 1.
        transformRef.localScale = baseScale;
        popRoutine = null;
    }
}
