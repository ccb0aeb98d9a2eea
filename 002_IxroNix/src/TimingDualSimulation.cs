/*
 * Two-phase timing signature move built on TimingSimulation. The first tap must land in the normal
 * hit area; only then does a second phase run with a smaller area placed at the end of the track,
 * and only that second hit decides success. Both phases use the full duration, which is why
 * Duration adds durationTime.
 */
using System.Collections;
using IxroNix;
using UnityEngine;

public class TimingDualSimulation : TimingSimulation {
    protected TimeDualControllerUI timeDualUI;
    private float secondaryModifier;

    public override float Duration {
        get {
            return base.Duration + durationTime;
        }
    }

    public override void StartSimulationInternals() {
        // Base setup runs first, and its timing values are then replaced with the TimingDual ones.
        base.StartSimulationInternals();

        durationTime = settings.TimingDual.EvaluateDuration(bullStats, riderStats);
        hitArea.area = settings.TimingDual.EvaluateHitArea(bullStats, riderStats);
        speed = settings.TimingDual.EvaluateSpeed(bullStats, riderStats);
        secondaryModifier = settings.TimingDual.EvaluateSecondary(bullStats, riderStats);

        timeDualUI = ui as TimeDualControllerUI;
    }

    protected override IngameUI.GameplayUI GetUIType() {
        return IngameUI.GameplayUI.TIMEDUAL;
    }

    protected override IEnumerator DoEvent(float duration) {
        timeDualUI.HitArea = hitArea;
        // Taps are refused during the intro from StartEventInternal.
        acceptTap = false;

        SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceSpecialMoveUnderway (0f);

        yield return simController.StartCoroutine(StartEventInternal(true, "SPECIAL MOVE"));

        success = false;
        acceptTap = true;

        yield return simController.StartCoroutine(DoTapTiming(duration, Easing.Mode.EaseInQuart, hitArea));

        if (success) {
            success = false;

            HitArea secondary;
            // Area shrinks by secondaryModifier and offset is 1 minus half of it: area 0.2 with
            // modifier 0.5 gives 0.1 and offset 0.95.
            secondary.area = hitArea.area * secondaryModifier;
            secondary.offset = 1f - (secondary.area * 0.5f);

            timeDualUI.GotoPhaseTwo(secondary);

            yield return new WaitForExpression(() => ui.IsBusy());

            yield return simController.StartCoroutine(DoTapTiming(duration, Easing.Mode.EaseOutQuartic, secondary));
        }

        SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceSpecialMoveUnderway(false);
        yield return simController.StartCoroutine(EndEventInternal(true, success, 1.0f));
    }
}
