/*
 * Repeats a cycle that scales a RectTransform from startScale to targetScale while fading a
 * CanvasGroup's alpha from 1 to 0, both eased, then snaps back and starts again.
 */
using UnityEngine;
using IxroNix;

public class UIScaleFader : MonoBehaviour {
    [SerializeField]
    private RectTransform targetRect;
    [SerializeField]
    private CanvasGroup targetCanvasGroup;
    [SerializeField]
    private Vector3 startScale = Vector3.zero;
    [SerializeField]
    private Vector3 targetScale = new Vector3(2, 2, 2);
    [SerializeField]
    private float cycleTime = 2;
    [SerializeField]
    private float cycleOffset = 0;
    [SerializeField]
    private Easing.Mode easingMode = Easing.Mode.EaseOutQuartic;

    private float t = 0;

    private void Reset () {
        if (targetRect == null) {
            targetRect = GetComponent<RectTransform>();
        }
        if (targetCanvasGroup == null) {
            targetCanvasGroup = GetComponent<CanvasGroup>();
        }
    }

    private void Start () {
        // cycleOffset sets the starting phase as a fraction of the cycle.
        t = cycleOffset;
        targetRect.localScale = startScale;
    }

    private void Update () {
        // t advances by deltaTime / cycleTime and wraps into [0,1); with cycleTime 2, a 0.5 s
        // frame advances it by 0.25.
        t = Mathf.Repeat((t + Time.deltaTime / cycleTime), 1);
        targetRect.localScale = EasingUtility.Interpolate(startScale, targetScale, t, easingMode);
        targetCanvasGroup.alpha = EasingUtility.Interpolate(1, 0, t, easingMode);
    }
}
