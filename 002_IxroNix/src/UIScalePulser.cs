/*
 * Scales a RectTransform uniformly back and forth between minScale and maxScale in a coroutine
 * that starts on each enable, optionally on unscaled time.
 */
using UnityEngine;
using System.Collections;
using IxroNix;

public class UIScalePulser : MonoBehaviour {
    [SerializeField]
    private RectTransform target;
    [SerializeField]
    private float pulseRate = 1.0f;
    [SerializeField]
    private float minScale = 0.1f;
    [SerializeField]
    private float maxScale = 1.0f;
    [SerializeField]
    private float timeOffset = 0.0f;
    [SerializeField]
    private bool useUnscaledTime = false;
    [SerializeField]
    private Easing.Mode easingMode = Easing.Mode.Linear;

    private void Reset () {
        if (target == null) {
            target = GetComponent<RectTransform>();
        }
    }

    private void OnEnable () {
        StartCoroutine(Pulse());
    }

    private IEnumerator Pulse () {
        // timeOffset shifts the starting point within the pulse.
        var t = timeOffset;
        float usedT = 0.0f;
        var scaleVec = new Vector3();
        while (true) {
            // PingPong bounces t between 0 and 1, so with pulseRate 1 growing takes one second and
            // shrinking one more; a larger pulseRate slows the pulse.
            usedT = Mathf.PingPong(t, 1);
            var scale = EasingUtility.Interpolate(minScale, maxScale, usedT, easingMode);
            scaleVec.Set(scale, scale, scale);
            t += (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) / pulseRate;
            target.localScale = scaleVec;
            yield return null;
        }
    }
}
