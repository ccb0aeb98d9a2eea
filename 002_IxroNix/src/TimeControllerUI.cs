/*
 * Passes GameplayControllerUI events to a single TimeModule. Setup configures the module with
 * BackgroundWidth and Direction, which subclasses override. UIStart, UIProgress, win and fail are
 * forwarded to it. Win and fail both fade the root canvas group and call UIFinished only after
 * tweenGroup completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using IxroNix;

public class TimeControllerUI : GameplayControllerUI {

	[SerializeField] protected TimeModule timeModule;

	TimingSimulation.HitArea hitArea;

	/// <summary>
	/// Stores the area and pushes it into timeModule when one is assigned, so that OnStarting draws
	/// the target arc from it.
	/// </summary>
	public virtual TimingSimulation.HitArea HitArea {
		get {
			return hitArea;
		}
		set {
			hitArea = value;
			if(timeModule != null) {
				timeModule.HitArea = value;
			}
		}
	}

	/// <summary>
	/// Span of the gauge arc in degrees, passed to TimeModule; subclasses widen it.
	/// </summary>
	protected virtual float BackgroundWidth {
		get {
			return 72;
		}
	}

	protected virtual Vector2 Direction {
		get {
			return Vector2.up;
		}
	}

	public override void Setup(IngameUI ui) {
		timeModule.Setup(BackgroundWidth, Direction);
		base.Setup(ui);
	}

	public override void UICompleteFailed() {
		tweenGroup.Stop();
		StartCoroutine(DoFailSequence());
	}

	protected virtual IEnumerator DoFailSequence() {
		timeModule.SetColors(colorIncorrect, colorShadowIncorrect);
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 1, 0, -0.5f));
		yield return new WaitForTweenGroup(tweenGroup);
		UIFinished();
	}

	public override void UICompleteWin() {
		tweenGroup.Stop();
		StartCoroutine(DoCompletionSequence());
	}

	protected virtual IEnumerator DoCompletionSequence() {
		timeModule.OnCompleted(tweenGroup);
		yield return new WaitForTweenGroup(tweenGroup);
		timeModule.SetColors(Color.white, Color.white);
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Transform, TransformVector3.Scale, Vector3.one, Vector3.one * 1.2f, -1f, Easing.Mode.EASE_OUT_SINE));
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 1f, 0f, -1f));
		yield return new WaitForTweenGroup(tweenGroup);
		UIFinished();
	}

	public override void UIProgress(float indicatorPosition, float internalProgress) {
		timeModule.OnProgress(indicatorPosition, internalProgress);
	}

	public override void UIStart() {
		tweenGroup.Stop();
		// Resets the colours, because an earlier fail or win left them at the incorrect colours or
		// white.
		timeModule.SetColors(colorCorrect, colorShadowCorrect);
		timeModule.OnStarting();
		rootCanvasGroup.GameObject.SetActive(true);
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 0, 1, -0.25f));
	}
}
