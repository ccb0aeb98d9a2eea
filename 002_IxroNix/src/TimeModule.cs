/*
 * Draws a timing gauge as radial arcs spanning backgroundWidth degrees around direction. The
 * target arc marks the hit area, the progress arc shrinks as internal progress grows, and the
 * indicator container rotates to the current position. Setup must run first, since every drawing
 * method reads backgroundWidth and direction. Animated changes add their tweens to the caller's
 * TweenTGGroup, so the caller decides when to wait on them.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

[System.Serializable]
public class TimeModule {

	const float SET_TARGET_TIME = -0.6f;
	const float SET_ALPHA_TIME = -0.3f;

	[SerializeField] CanvasGroup group;
	[SerializeField] ImageElementUI target;
	[SerializeField] ImageElementUI targetBackground;
	[SerializeField] ImageElementUI shadow;
	[SerializeField] ImageElementUI progress;
	[SerializeField] ImageElementUI progressBG;
	[SerializeField] Transform indicatorContainer;

	float backgroundWidth;
    TimingSimulation.HitArea hitArea;
    Vector2 direction = Vector2.zero;

    public TimingSimulation.HitArea HitArea {
        get {
            return hitArea;
        }
        set {
            hitArea = value;
        }
    }

	public void Setup(float backgroundWidth, Vector2 direction) {
		this.backgroundWidth = backgroundWidth;
		this.direction = direction;
		target.Setup();
		targetBackground.Setup();
		shadow.Setup();
		progress.Setup();
		progressBG.Setup();
	}

    public void OnStarting() {
        SetHighlight(target, direction, backgroundWidth * HitArea.area);
        // Positions the target at offset minus half the area in normalized units. For example,
        // width 72, area 0.25 and offset 0.5 give an 18° arc at position 0.375, so the rotation is
        // lerp(36, -36, 0.375) = 9 plus the direction angle.
        SetRotationRelative(target.Transform, hitArea.offset - hitArea.area * 0.5f);
        SetHighlight(targetBackground, direction, backgroundWidth);
		SetHighlight(progress, direction, backgroundWidth);
		SetHighlight(progressBG, direction, backgroundWidth);
	}

	public void OnProgress(float indicatorPosition, float internalProgress) {
        SetRotationRelative(indicatorContainer, indicatorPosition);
		// The arc shrinks as internalProgress rises. For example, width 72 and internalProgress
		// 0.25 leave a 54° arc.
		SetHighlight(progress, direction, backgroundWidth * (1f - internalProgress));
	}

    public void OnCompleted(TweenTGGroup tweenGroup) {
		tweenGroup.Add(
			TweenTGManager.Instance.StartTween(-0.15f, (float t) => {
				// Grows the target from its hit area to the full width, while its position eases
				// to normalized 0.
				SetHighlight(target, direction, Mathf.Lerp(backgroundWidth * HitArea.area, backgroundWidth, t));
				SetRotationRelative(target.Transform, Mathf.Lerp(hitArea.offset - hitArea.area * 0.5f, 0, t));
			})
		);
	}

	public void SetColors(Color mainC, Color shadowC) {
		target.Image.color = mainC;
		shadow.Image.color = shadowC;
	}

	public void SetTargetTo(TweenTGGroup tweenGroup, TimingSimulation.HitArea ha) {
		tweenGroup.Add(
			TweenTGManager.Instance.StartTween(SET_TARGET_TIME, (float t) => {
				t = EasingUtility.Interpolate(0, 1, t, Easing.Mode.EASE_OUT_SINE);
				SetHighlight(target, direction, Mathf.Lerp(0, backgroundWidth * ha.area, t));
				// Starts with an empty arc at normalized position 1, so the target sweeps in from
				// the far end.
				SetRotationRelative(target.Transform, Mathf.Lerp(1, ha.offset - ha.area * 0.5f, t));
			})
		);
		tweenGroup.Add(
			TweenTG.Tween(shadow.Image, Channel.alpha, 0, 1, SET_TARGET_TIME, Easing.Mode.EASE_OUT_SINE)
		);
	}

	public void SetAlpha(float to, TweenTGGroup tweenGroup = null) {
		// Without a CanvasGroup the call does nothing. Given a tweenGroup, the change is animated
		// instead of applied at once.
		if(group != null) {
			if(tweenGroup == null) {
				group.alpha = to;
			} else {
				tweenGroup.Add(TweenTG.TweenTo(group, to, SET_ALPHA_TIME, Easing.Mode.EASE_OUT_SINE));
			}
		}
	}

	void SetHighlight(ImageElementUI element, Vector2 direction, float amountDeg) {
		float degDir = Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x);
		degDir += amountDeg * 0.5f;
		element.Image.fillAmount = amountDeg / 360f;
		element.Transform.localRotation = Quaternion.AngleAxis(degDir, Vector3.forward);
	}

    void SetRotationRelative(Transform t, float normalized) {
        // Maps normalized 0..1 from +half to -half the width, plus direction's angle. For example,
        // width 72, direction up and normalized 0.5 give 0 + 90 = 90°.
        float zRot = Mathf.Lerp(backgroundWidth * 0.5f, backgroundWidth * -0.5f, normalized);
        t.localRotation = Quaternion.AngleAxis(zRot + Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg, Vector3.forward);
    }
}
