/*
 * Drives a circular tap-gameplay widget. UIStart resets the fill, fades the root in and starts an
 * endless scale pulse on the text. UIProgress redraws two radial arc pairs and flashes colours
 * whenever player progress rises. A win runs a fill sweep, then a scale-and-fade; a failure fades
 * out only if the object is active, and each sequence ends by calling UIFinished. The hint pulse
 * keeps running until DisableHighlight stops it, which also restores textRoot's scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using IxroNix;

public class TapControllerUI : GameplayControllerUI {

	[Header("Components")]
	[SerializeField] ImageElementUI highlightFinished;
	[SerializeField] ImageElementUI highlightProgress;
	[SerializeField] ImageElementUI highlightBGProgress;
	[SerializeField] ImageElementUI highlightInternalProgress;
	[SerializeField] ImageElementUI highlightBGInternalProgress;
	[SerializeField] ImageElementUI shadow;
	[SerializeField] Transform textRoot;

	/// <summary>
	/// Kept apart from the inherited tweenGroup, so the per-tap colour flash can restart without
	/// cancelling the fade or completion tweens.
	/// </summary>
	TweenTGGroup tweenColorPulse = new TweenTGGroup();
	float lastProgress;

	IEnumerator tapHintPulseRoutine;
	int tapHintPulseTween = -1;
	/// <summary>
	/// Suppresses the colour flash on the first UIProgress after UIStart, when lastProgress may
	/// still hold a value from an earlier round.
	/// </summary>
	bool isFirst = true;

	protected override float BlinkTimeThreshold {
		get {
			return 2f;
		}
	}

	public override void Setup(IngameUI ui) {
		highlightFinished.Setup();
		highlightProgress.Setup();
		highlightBGProgress.Setup();
		highlightInternalProgress.Setup();
		highlightBGInternalProgress.Setup();
		base.Setup(ui);
	}
	void StopHintPulse() {
		if(tapHintPulseRoutine != null) {
			StopCoroutine(tapHintPulseRoutine);
			tapHintPulseRoutine = null;
			// The pulse may be stopped mid-tween, so the scale is put back to one explicitly.
			textRoot.localScale = Vector3.one;
		}
	}
	public override void DisableHighlight(GameplayControllerUI.DisableMode mode) {
		StopHintPulse();
		base.DisableHighlight(mode);
	}

	public override void UIStart() {
		tweenColorPulse.Stop();
		tweenGroup.Stop();
		rootCanvasGroup.GameObject.SetActive(true);
		highlightFinished.GameObject.SetActive(false);
		shadow.Image.color = colorShadowIncorrect;
		highlightProgress.Image.fillAmount = 0;
		isFirst = true;
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 0, 1, -0.25f));

		tapHintPulseRoutine = DoHintPulse();
		StartCoroutine(tapHintPulseRoutine);
	}

	public override void UIProgress(float playerProgress, float internalProgress) {
		// Maps playerProgress onto an arc: at 0 it spans 360 * BLINK_MAX_INTERVAL degrees, and at
		// 1 a full circle.
		SetHighlight(highlightProgress, highlightBGProgress, Vector2.down, 360 * Mathf.Lerp(BLINK_MAX_INTERVAL, 1, playerProgress));
		if(playerProgress > lastProgress && !isFirst) {
			tweenColorPulse.Stop();
			tweenColorPulse.Add(TweenTG.Tween(shadow.Image, colorShadowCorrect, colorShadowIncorrect, -0.5f, Easing.Mode.EASE_OUT_CUBIC));
			tweenColorPulse.Add(TweenTG.Tween(highlightProgress.Image, colorCorrect, colorIncorrect, -0.5f, Easing.Mode.EASE_OUT_CUBIC));
		}
		isFirst = false;
		lastProgress = playerProgress;
		SetHighlight(highlightInternalProgress, highlightBGInternalProgress, Vector2.down, 360 * internalProgress);
	}

	public override void UICompleteWin() {
		tweenColorPulse.Stop();
		tweenGroup.Stop();
		StartCoroutine(DoCompletionSequence());
	}
	public override void UICompleteFailed() {
		tweenGroup.Stop();
		// Unity does not start coroutines on an inactive object, so the fade is skipped while
		// hidden, and UIFinished is then not called from here.
		if(gameObject.activeInHierarchy) {
			StartCoroutine(DoFailSequence());
		}
	}

	IEnumerator DoFailSequence() {
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 1, 0, -0.5f));
		yield return new WaitForTweenGroup(tweenGroup);
		UIFinished();
	}

	IEnumerator DoCompletionSequence() {
		highlightFinished.GameObject.SetActive(true);
		highlightFinished.Image.color = colorCorrect;

		highlightProgress.Image.color = Color.white;
		// Sweeps highlightFinished from an empty arc to a full circle around up. The tween id
		// joins tweenGroup, so the wait below covers it.
		tweenGroup.Add(
			TweenTGManager.Instance.StartTween(-0.33f, (t) => {
				SetHighlight(highlightFinished, Vector3.up, 360 * t);
			})
		);

		yield return new WaitForTweenGroup(tweenGroup);

		highlightFinished.Image.color = Color.white;
		shadow.Image.color = Color.white;
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Transform, TransformVector3.Scale, Vector3.one, Vector3.one * 1.2f, -1f, Easing.Mode.EASE_OUT_SINE));
		tweenGroup.Add(TweenTG.Tween(rootCanvasGroup.Group, 1f, 0f, -1f));

		yield return new WaitForTweenGroup(tweenGroup);

		UIFinished();
	}
	IEnumerator DoHintPulse() {
		while(true) {
			// Scales up to 1.1 and back. The loop ends only when StopHintPulse stops the
			// coroutine.
			tapHintPulseTween = TweenTG.Tween(textRoot, TransformVector3.Scale, Vector3.one, Vector3.one * 1.1f, 0.015f);
			yield return new WaitForTween(tapHintPulseTween);
			tapHintPulseTween = TweenTG.TweenTo(textRoot, TransformVector3.Scale, Vector3.one, 0.015f);
			yield return new WaitForTween(tapHintPulseTween);
		}		
	}

	/// <summary>
	/// Draws an arc and its complement: bg gets the remaining 360 - amountDeg degrees from the
	/// opposite direction. For example, amountDeg 90 gives element a 0.25 fill and bg a 0.75 fill.
	/// </summary>
	void SetHighlight(ImageElementUI element, ImageElementUI bg, Vector2 direction, float amountDeg) {
		SetHighlight(element, direction, amountDeg);
		SetHighlight(bg, direction * -1, 360 - amountDeg);
	}

	void SetHighlight(ImageElementUI element, Vector2 direction, float amountDeg) {
		// Offsets the rotation by half the arc from direction's angle. For example, Vector2.down
		// gives -90°, and a 90° arc adds 45°, so the rotation is -45°.
		float degDir = Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x);
		degDir += amountDeg * 0.5f;
		element.Image.fillAmount = amountDeg / 360f;
		element.Transform.localRotation = Quaternion.AngleAxis(degDir, Vector3.forward);
	}
	protected override void SetBlinkElements(float alpha) {
		// Only the internal-progress arc blinks, and it reaches at most half opacity.
		highlightInternalProgress.Image.color = ColorTG.SetAlpha(highlightInternalProgress.Image.color, 0.5f * alpha);
	}
}
