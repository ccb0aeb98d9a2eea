/*
 * Runs a tap-timing special move: an eased indicator sweeps back and forth between 0 and 1, and a
 * tap while it is inside the hit area centred at 0.5 sets success. StartSimulationInternals fills
 * the duration, hit area width and speed from the settings and stats. DoEvent then plays the
 * special move sound and runs the start event, the timing loop and the end event in order on
 * simController. It stops the sound before the end event.
 */
using UnityEngine;
using System.Collections;
using IxroNix;

public class TimingSimulation : GameplaySimulation
{
  protected TimeControllerUI timeUI;
  
  protected HitArea hitArea;
  protected float speed;
  protected bool acceptTap;
  protected bool tapped;
  
  public override void StartSimulationInternals()
  {
    durationTime = settings.Timing.EvaluateDuration(bullStats, riderStats);
    hitArea.area = settings.Timing.EvaluateHitArea(bullStats, riderStats);
    // Offset = position of the middle of the target zone
    hitArea.offset = 0.5f;
    speed = settings.Timing.EvaluateSpeed(bullStats, riderStats);
    tapped = false;
    
    timeUI = ui as TimeControllerUI;
  }

  protected override IEnumerator GetEventRoutine()
  {
    return DoEvent(durationTime);
  }
  
  protected override InputUI.InputMethod GetInputMethod()
  {
    return InputUI.InputMethod.TAP;
  }

  protected override IngameUI.GameplayUI GetUIType()
  {
    return IngameUI.GameplayUI.TIME;
  }

  protected override void InputTapped()
  {
    // Only records the tap. DoTapTiming judges it on its next pass, using the indicator position
    // drawn in the previous frame.
    if (!acceptTap)
      return;
    
    tapped = true;
  }
  
  protected IEnumerator DoTapTiming(float duration, IxroNix.Easing.Mode easingMode, HitArea ha)
  {
    var progress = 0f;
    tapped = false;
    var indicatorPosition = 0f;
    var startTime = Time.unscaledTime;
    while (Time.unscaledTime < startTime + duration)
    {
      if (tapped)
      {
        // hitarea 0.5 as offsert, because the TimingEditor offset measures from the left (0)
        if (Mathf.Abs(indicatorPosition - ha.offset) < ha.area * 0.5f)
        {
          success = true;
        }
        else
        {
          SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.SpecialTimingFail);
        }

        break;
      }

      progress += speed * Time.unscaledDeltaTime;
      // Triangle wave: progress 0.3 gives 0.3, 1.3 gives 0.7 and 2.3 gives 0.3 again, so one full
      // sweep takes 2/speed seconds.
      indicatorPosition = (Mathf.Repeat(progress, 2f) > 1f) ? 1f - Mathf.Repeat(progress, 1f) : Mathf.Repeat(progress, 1f);
      indicatorPosition = GetEasedProgress(indicatorPosition, easingMode);
      ui.UIProgress(indicatorPosition, (Time.unscaledTime - startTime) / duration);
      ui.UITimeLeft(Mathf.Max(startTime + duration - Time.unscaledTime, 0f));

      yield return null;
    }
  }

  protected virtual IEnumerator DoEvent(float duration)
  {
    timeUI.HitArea = hitArea;
    acceptTap = false;

    // The float overload starts the sound from a coroutine after a 0 s wait, not within this call.
    SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceSpecialMoveUnderway(0f);

    yield return simController.StartCoroutine(StartEventInternal(true, "SPECIAL MOVE"));
    
    // Time event
    success = false;
    // success was reset just before, so running out of time without a tap ends as a failure.
    acceptTap = true;
    yield return simController.StartCoroutine(DoTapTiming(duration, Easing.Mode.EaseInOutQuad, hitArea));

    SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceSpecialMoveUnderway(false);

    yield return simController.StartCoroutine(EndEventInternal(true, success, 1.0f));
  }

  private float GetEasedProgress(float progress, IxroNix.Easing.Mode easingMode)
  {
    return EasingUtility.Interpolate(0f, 1f, progress, easingMode);
  }

  public struct HitArea
  {
    public float area;
    public float offset;
  }
}
