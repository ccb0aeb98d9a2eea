/*
 * Runs the tapping signature move: a progress meter starts at 0.1, each tap adds a fixed amount,
 * and each frame it decays by a settings rate scaled by a curve of the current progress. Reaching
 * 1 before the duration ends is a success, and the outcome is passed to EndEventInternal.
 * StartSimulationInternals reads the duration and rates from the Tapping settings before any event
 * runs.
 */
using System.Collections;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TapSimulation : GameplaySimulation {
    protected TapControllerUI tapUI;

    protected float progress;
    protected float baseDecayRate;
    protected AnimationCurve baseDecayModifierCurve;
    protected float baseTapAdd;

    public override void StartSimulationInternals () {
        tapUI = ui as TapControllerUI;

        durationTime = settings.Tapping.EvaluateDuration(bullStats, riderStats);

        SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceSpecialMoveUnderway (0.5f);

        baseDecayRate = settings.Tapping.EvaluateDecayRate(bullStats, riderStats);
        baseDecayModifierCurve = settings.Tapping.BaseDecayModifierCurve;
        baseTapAdd = settings.Tapping.BaseAddAmount;
    }

    protected override void InputTapped() {
        progress += baseTapAdd;

        SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.SPIN_TAP);
    }

    protected override IEnumerator GetEventRoutine() {
        return DoEvent(durationTime);
    }

    protected override InputUI.InputMethod GetInputMethod() {
        return InputUI.InputMethod.TAP;
    }

    protected override IngameUI.GameplayUI GetUIType() {
        return IngameUI.GameplayUI.TAP;
    }

    private IEnumerator DoEvent(float duration) {
        SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceSpecialMoveUnderway (0f);

        yield return simController.StartCoroutine(StartEventInternal(true, "SPECIAL MOVE"));

        success = false;
        progress = 0.1f;

        // Timing uses unscaled time, so Time.timeScale changes do not stretch the window. With an
        // add amount of 0.2 and no decay, five taps take progress from 0.1 to 1.1 and end the
        // loop.
        float startTime = Time.unscaledTime;
        while (Time.unscaledTime < startTime + duration) {
            // The curve is sampled at the current progress, so decay speed can differ along the
            // meter; the result is floored at 0.
            progress -= baseDecayRate * Time.unscaledDeltaTime * baseDecayModifierCurve.Evaluate(progress);

            if (progress < 0f) {
                progress = 0f;
            }

            if (progress >= 1f) {
                tapUI.UITimeLeft(-1f);
                success = true;

                Debug.Log("Playing Special Timing Success");
                break;
            }

            tapUI.UIProgress(progress, (Time.unscaledTime - startTime) / duration);
            tapUI.UITimeLeft(Mathf.Max((startTime + duration) - Time.unscaledTime, 0f));

            yield return null;
        }

        yield return simController.StartCoroutine(EndEventInternal(true, success, 1.0f));
    }
}
