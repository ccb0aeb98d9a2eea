/*
 * Pulses a CanvasGroup's alpha between 0 and 1 for a set number of pulses. Each pulse is made of
 * two chained tweens that each last half of loopTime.
 */
using UnityEngine;
using IxroNix;

public class UICanvasGroupAlphaPulser : MonoBehaviour {
    /// <summary>
    /// Amount of pulses to do (negative for infinite)
    /// </summary>
    [Tooltip("Amount of pulses to do (negative for infinite)")]
    [SerializeField]
    private int pulseCount = -1;
    /// <summary>
    /// Amount of time in seconds to perform one pulse
    /// </summary>
    [Tooltip("Amount of time in seconds to perform one pulse")]
    [SerializeField]
    private float loopTime = 1.0f;
    [SerializeField]
    private CanvasGroup group;
    [SerializeField]
    private bool runOnStart;

    /// <summary>
    /// start and target are shared by both half-tweens and are rewritten as each half begins.
    /// </summary>
    private float start;
    private float target;
    private float tVal;
    private bool isRunning;

    private void Start () {
        if (runOnStart) {
            Run();
        }
    }

    public void Run () {
        if (isRunning) {
            return;
        }
        DoLoop(pulseCount);
    }

    /// <summary>
    /// Recurses through the second tween's completion with count - 1, so a negative count never
    /// reaches 0 and the pulsing continues indefinitely. Example: pulseCount 2 with alpha 1 runs
    /// 1→0→1 twice, then count 0 clears isRunning.
    /// </summary>
    private void DoLoop (int count) {
        if (count == 0) {
            isRunning = false;
            return;
        }
        isRunning = true;
        // Paranoid check for existence of the canvas group
        if (group == null) {
            isRunning = false;
            return;
        }
        start = group.alpha;
        // Heads to whichever end, 0 or 1, is farther from the current alpha.
        target = start > 0.5f ? 0 : 1;
        TweenTGManager.Instance.StartTween(loopTime * 0.5f, t => {
            if (this == null) { return; }
            tVal = EasingUtility.Interpolate(start, target, t, Easing.Mode.Linear);
            group.alpha = tVal;
        }, () => {
            start = target;
            target = start > 0.5f ? 0 : 1;
            TweenTGManager.Instance.StartTween(loopTime * 0.5f, t => {
                if (this == null) { return; }
                tVal = EasingUtility.Interpolate(start, target, t, Easing.Mode.Linear);
                group.alpha = tVal;
            }, () => {
                DoLoop(count - 1);
            });
        });
    }
}
