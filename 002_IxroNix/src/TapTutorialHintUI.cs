/*
 * Loops a tap hint. The fingers switch to the pressed sprite, a batch of hit circles scales up
 * while fading, then the fingers return to the default sprite. hitCircles is split into
 * consecutive batches of fingers.Length circles, one batch per press, and the cycle repeats
 * forever.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxroNix;

#pragma warning disable 0618
public class TapTutorialHintUI : TutorialHintUI {

	[SerializeField] Sprite fingerDefaultSprite;
	[SerializeField] Sprite fingerDownSprite;
	[SerializeField] UnityEngine.UI.Image[] fingers;
	[SerializeField] ImageElementUI[] hitCircles;
	[SerializeField] float clickTime = 0.2f;

	private void Awake() {
		for (int i = 0; i < hitCircles.Length; i++) {
			hitCircles[i].Setup();
		}
	}

	protected override IEnumerator DoLoopingAnimation() {
		TweenTGGroup hitCirclesTween = new TweenTGGroup();

		while (true) {
			// Integer division. For example, 6 circles and 2 fingers give 3 presses per cycle,
			// using circles 0-1, 2-3 and 4-5; any leftover circles are never animated.
			var hitCirclesPerFinger = hitCircles.Length / fingers.Length;
			if (hitCirclesPerFinger == 0) {
				// With fewer circles than fingers no press can play, so the loop waits a frame and
				// checks again.
				yield return null;
			}
			for (int j = 0; j < hitCirclesPerFinger; j++) {
				yield return new WaitForRealSeconds(clickTime);
				SetSprite(fingerDownSprite);
				for (int i = j*fingers.Length; i < j*fingers.Length + fingers.Length; i++) {
					hitCirclesTween.Add(TweenTG.Tween(hitCircles[i].Image, Channel.alpha, 0.125f, 0, -clickTime * (2*hitCirclesPerFinger)));
					hitCirclesTween.Add(TweenTG.Tween(hitCircles[i].Transform, TransformVector3.Scale, Vector3.one * 0.75f, Vector3.one * 1.2f, -clickTime * (2 * hitCirclesPerFinger), Easing.Mode.EASE_OUT_SINE));
				}
				yield return new WaitForRealSeconds(clickTime);
				SetSprite(fingerDefaultSprite);
			}
		}
	}

	void SetSprite(Sprite sprite) {
		for (int i = 0; i < fingers.Length; i++) {
			fingers[i].sprite = sprite;
		}
	}

	void SetAlpha(float alpha) {
		Color clear = Color.white;
		clear.a = alpha;
		for (int i = 0; i < fingers.Length; i++) {
			hitCircles[i].Image.color = clear;
		}
	}
}
