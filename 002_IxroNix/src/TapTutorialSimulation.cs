/*
 * Tutorial form of the tap move with no time limit: the loop runs until the meter reaches 1 while
 * the tutorial hint is shown. It reuses the decay and tap rates set up by TapSimulation.
 */
using System.Collections;
using IxroNix;
using UnityEngine;
using UnityEngine.UI;

public class TapTutorialSimulation : TapSimulation {
    protected override IEnumerator GetEventRoutine() {
        return DoTutorialEvent();
    }

    private IEnumerator DoTutorialEvent() {
        yield return simController.StartCoroutine(StartEventInternal(true, "SPECIAL MOVE"));

        SimpleSingletonBehaviour<IngameUI>.Instance.TutorialTap.SetActive(true);

        bool success = false;
        progress = 0.1f;
        // The only exit is success, so the event ends only once the meter is tapped full; the time
        // display stays hidden with -1.
        while (true) {
            progress -= baseDecayRate * Time.unscaledDeltaTime * baseDecayModifierCurve.Evaluate(progress);

            if (progress < 0f) {
                progress = 0f;
            }


            tapUI.UIProgress(progress, 0f);

            if (progress >= 1f) {
                tapUI.UITimeLeft(-1f);
                success = true;
                break;
            }

            tapUI.UITimeLeft(-1f);

            yield return null;
        }

        SimpleSingletonBehaviour<IngameUI>.Instance.TutorialTap.SetActive(false);

        yield return simController.StartCoroutine(EndEventInternal(true, success, 1.0f));
    }
}
