/*
 * Extends the energy indicator so it also shakes briefly whenever its value drops, on top of the
 * base threshold shaking. The setter records the time of each decrease. DoShake keeps running
 * while the threshold condition holds or the last drop is newer than valueChangeShakeTime, adding
 * an eased fall-off to the shake strength.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class RiderEnergyIndicatorUI : EnergyIndicatorUI {

	[SerializeField]
	private Easing.Mode shakeFallOffMode;

	private float lastUpdate;

	[SerializeField]
	private float valueChangeShakeTime = 1;

	public override float NormalizedValue
	{
		get { return base.NormalizedValue; }
		set {
			// Only decreases restart the drop shake; increases do not.
			if (value < base.NormalizedValue)
				lastUpdate = Time.unscaledTime;
			
			base.NormalizedValue = value;
		}
	}

	protected override IEnumerator DoShake()
	{
		Vector2 currentShakeOffset = Vector2.zero;
		while (normalizedValue > shakeValueThreshold || (invertedThresholds && normalizedValue < shakeValueThreshold) ||
			(lastUpdate + valueChangeShakeTime > Time.unscaledTime)) {

			float currentShakeOffsetMagnitude = 0;

			if (invertedThresholds)
			{
				currentShakeOffsetMagnitude = 1 - Mathf.InverseLerp(0, shakeValueThreshold, normalizedValue);
			} else
			{
				currentShakeOffsetMagnitude = Mathf.InverseLerp (shakeValueThreshold, 1, normalizedValue);
			}

			// Elapsed time divided by valueChangeShakeTime, clamped and inverted, is 1 at the
			// moment of a drop and 0 afterwards. For example, with a shake time of 1, a quarter
			// second after a drop it passes 0.75 to the easing.
			float valueChangeShake = EasingUtility.Interpolate (0, 1, 1 - Mathf.Clamp01 ( (Time.unscaledTime - lastUpdate) / valueChangeShakeTime), shakeFallOffMode);
			currentShakeOffsetMagnitude += valueChangeShake;

			// (n - 1) * 2 + 1 equals 2n - 1, which maps Perlin output of about 0 to 1 onto -1 to
			// 1; n of 0.5 gives 0.
			currentShakeOffset.x = (Mathf.PerlinNoise (Time.unscaledTime * 8, perlinSeed) - 1) * 2 + 1;
			currentShakeOffset.y = (Mathf.PerlinNoise (perlinSeed, Time.unscaledTime * 8) - 1) * 2 + 1;
			
			float rotation = (Mathf.PerlinNoise (Time.unscaledTime * 8, Time.unscaledTime * 8) - 1) * 2 + 1;
			
			SetOffset (currentShakeOffset * currentShakeOffsetMagnitude * shakeMaxOffset, rotation * currentShakeOffsetMagnitude * shakeMaxRotation);

			yield return null;
		}

		// Clears the offset and the routine handle once no shake condition remains.
		SetOffset (Vector2.zero, 0);
		shakeRoutine = null;
	}
}
