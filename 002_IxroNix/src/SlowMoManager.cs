/*
 * Singleton that changes game speed either at once or through an eased tween, keeping the physics
 * step proportional to Time.timeScale.
 */
using UnityEngine;

using IxroNix;

public class SlowMoManager : SingletonBehaviour<SlowMoManager> {
	private float defaultFixedTimeStep;

	/// <summary>
	/// -1 means no tween is running; the tween's completion callback resets it.
	/// </summary>
	private int tweenID = -1;

	protected override void Init () {
		DontDestroyOnLoad (gameObject);

		defaultFixedTimeStep = Time.fixedDeltaTime;
	}
		
	public void Set(float timeScale) {
		if (tweenID >= 0) {
			TweenTG.Stop (tweenID);
		}
		
		SetInternal (timeScale);
	}

	private void SetInternal(float timeScale) {
		Time.timeScale = timeScale;
		// Scales the physics step with time, e.g. a default of 0.02 at timeScale 0.5 gives 0.01.
		Time.fixedDeltaTime = Time.timeScale * defaultFixedTimeStep;
	}

	public void Set(float timeScale, float overTime, Easing.Mode mode = Easing.Mode.Linear) {
		if (tweenID >= 0) {
			TweenTG.Stop (tweenID);
		}

		// The tween eases from the current scale, so it starts wherever a previous change left it.
		float startValue = Time.timeScale;

		tweenID = SingletonBehaviour<TweenTGManager>.Instance.StartTween (-overTime,
			(float t) => {
				SetInternal (EasingUtility.Interpolate (startValue, timeScale, t, mode));
			},
			delegate {
				tweenID = -1;
			});
	}

	public void SetDefaults() {
		if (tweenID >= 0) {
			TweenTG.Stop (tweenID);
		}

		Time.timeScale = 1f;
		Time.fixedDeltaTime = defaultFixedTimeStep;
	}
}
