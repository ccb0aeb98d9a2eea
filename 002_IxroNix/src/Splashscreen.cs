/*
 * Plays a one-time logo sequence when the first instance wakes. The object survives scene loads.
 * zenvoRioLogo fades in, holds for three seconds and fades out, then ixronixLogo fades in and out,
 * and the object destroys itself. The static showingSplashScreen flag is true while the sequence
 * runs, so other code can check it. The static shownSplashScreenBefore flag makes any later
 * instance destroy itself in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using IxroNix;

public class Splashscreen : MonoBehaviour {

	[SerializeField] public Image zenvoRioLogo;
	[SerializeField] public Image ixronixLogo;

	public static bool showingSplashScreen;

	/// <summary>
	/// Static, so it outlives scene reloads; once it is set, no second splash starts.
	/// </summary>
	static bool shownSplashScreenBefore = false;

	public void Awake() {
		if(!shownSplashScreenBefore) {
			// Keeps the object alive across scene loads, so the coroutine can finish if the scene
			// changes mid-sequence.
			DontDestroyOnLoad(gameObject);
			shownSplashScreenBefore = true;
			StartCoroutine(SplashScreenProcess());
		} else {
			Destroy(gameObject);
		}
	}

	System.Collections.IEnumerator SplashScreenProcess() {
		showingSplashScreen = true;
		int tween = TweenTGManager.Instance.StartTween(0.2f, (f) => {
			Color cRare = zenvoRioLogo.color;
			cRare.a = EasingUtility.Interpolate(0f, 1f, f, Easing.Mode.OutQuad);
			zenvoRioLogo.color = cRare;
		});
		yield return new WaitForTween(tween);
		yield return new WaitForSeconds(3f);
		tween = TweenTGManager.Instance.StartTween(0.3f, (f) => {
			Color cRare = zenvoRioLogo.color;
			cRare.a = EasingUtility.Interpolate(1f, 0f, f, Easing.Mode.OutQuad);
			zenvoRioLogo.color = cRare;
		});
		yield return new WaitForTween(tween);
		tween = TweenTGManager.Instance.StartTween(0.3f, (f) => {
			Color cGates = ixronixLogo.color;
			cGates.a = EasingUtility.Interpolate(0f, 1f, f, Easing.Mode.OutQuad);
			ixronixLogo.color = cGates;
		});
		yield return new WaitForSeconds(1.8f);
		tween = TweenTGManager.Instance.StartTween(0.3f, (f) => {
			Color cGates = ixronixLogo.color;
			cGates.a = EasingUtility.Interpolate(1f, 0f, f, Easing.Mode.OutQuad);
			ixronixLogo.color = cGates;
		});
		yield return new WaitForTween(tween);
		showingSplashScreen = false;
		Destroy(gameObject);
	}
}
