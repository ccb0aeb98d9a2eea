/*
 * Extends the timing widget with a second TimeModule that faces the opposite direction. Play
 * starts on the primary module, while the left module sits dimmed with clear colours. GotoPhaseTwo
 * dims the primary, brightens the left module, animates its target into the given hit area and
 * sends progress to it. Fail colours the left module only once phase two has begun; win completes
 * both modules.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxroNix;

public class TimeDualControllerUI : TimeControllerUI {

	/// <summary>
	/// Alpha of the inactive module; MAX_ALPHA is used for the active one.
	/// </summary>
	const float MIN_ALPHA = 0.4f;
	const float MAX_ALPHA = 1.0f;

	[SerializeField] TimeModule timeLeftModule;
	Phase phase;

	public enum Phase {
		PRIMARY,
		SECONDARY
	}

	protected override float BackgroundWidth {
		get {
			return 120;
		}
	}

	protected override Vector2 Direction {
		get {
			return Vector2.right;
		}
	}

	public override void Setup(IngameUI ui) {
		base.Setup(ui);
		// base.Setup has already set up timeModule with width 120 and Vector2.right. Direction *
		// -1 makes this module face Vector2.left.
		timeLeftModule.Setup(BackgroundWidth, Direction * -1);
	}

	protected override IEnumerator DoFailSequence() {
		timeModule.SetColors(colorIncorrect, colorShadowIncorrect);
		if(phase == Phase.SECONDARY) {
			timeLeftModule.SetColors(colorIncorrect, colorShadowIncorrect);
		}
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 1, 0, -0.5f));
		yield return new WaitForTweenGroup(tweenGroup);
		UIFinished();
	}

	protected override IEnumerator DoCompletionSequence() {
		timeModule.OnCompleted(tweenGroup);
		timeLeftModule.OnCompleted(tweenGroup);
		yield return new WaitForTweenGroup(tweenGroup);
		timeModule.SetAlpha(1f);
		timeModule.SetColors(Color.white, Color.white);
		timeLeftModule.SetColors(Color.white, Color.white);
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Transform, TransformVector3.Scale, Vector3.one, Vector3.one * 1.2f, -1f, Easing.Mode.EASE_OUT_SINE));
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 1f, 0f, -1f));
		yield return new WaitForTweenGroup(tweenGroup);
		UIFinished();
	}

	public override void UIProgress(float indicatorPosition, float internalProgress) {
		if(phase == Phase.PRIMARY) {
			timeModule.OnProgress(indicatorPosition, internalProgress);
		} else if (phase == Phase.SECONDARY) {
			timeLeftModule.OnProgress(indicatorPosition, internalProgress);
		}
	}

	public override void UIStart() {
		base.UIStart();
		timeLeftModule.OnStarting();
		// Clear colours hide its target and shadow until phase two assigns a hit area.
		timeLeftModule.SetColors(Color.clear, Color.clear);
		timeLeftModule.SetAlpha(MIN_ALPHA);
		// Puts its indicator and progress arc at the start position.
		timeLeftModule.OnProgress(0, 0);
		timeModule.SetAlpha(MAX_ALPHA);
		phase = Phase.PRIMARY;
	}

	public void GotoPhaseTwo(TimingSimulation.HitArea ha) {
		StartCoroutine(DoStartPhaseTwoSequence(ha));
		// phase flips at once, so UIProgress feeds the left module while the transition tweens are
		// still running.
		phase = Phase.SECONDARY;
	}

	IEnumerator DoStartPhaseTwoSequence(TimingSimulation.HitArea ha) {
		timeModule.SetAlpha(MIN_ALPHA, tweenGroup);
		timeLeftModule.SetAlpha(1f, tweenGroup);
		yield return new WaitForTweenGroup(tweenGroup);
		timeLeftModule.SetTargetTo(tweenGroup, ha);
		timeLeftModule.SetColors(colorCorrect, colorShadowCorrect);
		yield return new WaitForTweenGroup(tweenGroup);
		// The hit area is stored only after the target animation, then OnStarting redraws the
		// target from it.
		timeLeftModule.HitArea = ha;
		timeLeftModule.OnStarting();
	}
}
