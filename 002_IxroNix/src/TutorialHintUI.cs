/*
 * Base panel for tutorial hints. It fades rootCanvasGroup in and out and starts the subclass's
 * looping animation as the tween-in begins. Completion is recorded in IxroNix.PlayerPrefs under a
 * key built from tutorialID. Once a tutorial is marked completed, SetActive(true) no longer shows
 * it; a negative tutorialID skips this check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxroNix;

public abstract class TutorialHintUI : BasePanelUI {

	[SerializeField] protected CanvasGroup rootCanvasGroup;
	[SerializeField] int tutorialID = -1;

	protected Coroutine loopingAnimation;

	private string playerPrefsTag;

	protected override void OnTweenInBegin() {
		loopingAnimation = StartCoroutine(DoLoopingAnimation());
	}

	protected override IEnumerator TweenInPanel() {
		yield return new WaitForTween(TweenTG.Tween(rootCanvasGroup, 0f, 1f, -0.4f));
	}

	protected override IEnumerator TweenOutPanel() {
		yield return new WaitForTween(TweenTG.Tween(rootCanvasGroup, 1f, 0f, -0.4f));
	}

	protected abstract IEnumerator DoLoopingAnimation();

	public void CompletedTutorial() {
		if(tutorialID >= 0) {
			AssertString();
			IxroNix.PlayerPrefs.SetBool(playerPrefsTag, true);
		}
		if(gameObject.activeSelf) {
			SetActive(false);
		}
	}

	public bool IsCompleted() {
		AssertString();
		return IxroNix.PlayerPrefs.GetBool(playerPrefsTag, false);
	}

	void AssertString() {
		// Builds the key lazily; for example, tutorialID 3 gives CompletedTutorialStep_3.
		if(string.IsNullOrEmpty(playerPrefsTag)) {
			playerPrefsTag = "CompletedTutorialStep_" + tutorialID;
		}
	}

	public override void SetActive(bool active) {
		if(tutorialID >= 0 && active == true) {
			AssertString();
			if(IxroNix.PlayerPrefs.GetBool(playerPrefsTag, false) == false) {
				base.SetActive(active);
			} else {
				return;
			}
		} else {
			base.SetActive(active);
		}
	}

	public void SetPosition(Vector3 position) {
		transform.position = position;
	}
}
