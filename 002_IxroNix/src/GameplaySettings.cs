/*
 * Tuning asset for the ride simulation holding lives, round time, scoring curves, bull anger rates
 * and one settings object per minigame. Each minigame turns bull stats, reduced by the matching
 * rider stat, into a 0..1 value that picks its cooldown, duration and other ranges; every stat
 * sits on a 0 to 4 scale. Subclasses only choose which countered stat drives each range and report
 * their SimulationController type.
 */
using System;
using UnityEngine;
using IxroNix;

public class GameplaySettings : ScriptableObject {

	/// <summary>
	/// Upper end of each stat scale; InverseLerp against these maps a stat of 3 to 0.75 and clamps
	/// anything above 4 to 1.
	/// </summary>
	public const float MAX_AGGRESIVENESS = 4;
	public const float MAX_AGILITY = 4;
	public const float MAX_POWER = 4;

	public const float MAX_COMPOSURE = 4;
	public const float MAX_BALANCE = 4;
	public const float MAX_STRENGTH = 4;

	//Settings
	[Header("General"), Tooltip("Number of times allowed to fail before ejecting"), SerializeField]
	private int baseLives = 2;
	/// <summary>
	/// Only getters are exposed, so these values come solely from the serialized asset fields.
	/// </summary>
	public int BaseLives { get { return baseLives; } }

	public float RoundTime { get { return roundTime; } }

	[Tooltip("Real time a round takes"), SerializeField]
	private float roundTime = 15;

	[Header("Scoring"), SerializeField]
	private AnimationCurve riderScoreDistrubtion;

	public AnimationCurve RiderScoreDistrubtion { get { return riderScoreDistrubtion; } }

	[SerializeField]
	private AnimationCurve bullScoreDistrubtion;

	public AnimationCurve BullScoreDistrubtion { get { return bullScoreDistrubtion; } }

	[Header("Minigames"), SerializeField]
	private BalanceMinigame balancing;
	[SerializeField]
	private TapMinigame tapping;
	[SerializeField]
	private TimeMinigame timing;
	[SerializeField]
	private TimeDualMinigame timingDual;

	public BalanceMinigame Balancing { get { return balancing; } }
	public TapMinigame Tapping { get { return tapping; } }
	public TimeMinigame Timing { get { return timing; } }
	public TimeDualMinigame TimingDual { get { return timingDual; } }

	[Tooltip("Global bull anger tick modifier"), SerializeField]
	private float bullAngerTick = 0.125f;
	[Tooltip("Global bull anger per success gain"), SerializeField]
	private float bullAngerSuccessGain = 0.15f;
	public float BullAngerTick { get { return bullAngerTick; } }
	public float BullAngerSuccessGain { get { return bullAngerSuccessGain; } }

	/// <summary>
	/// Normalizes a raw bull stat to 0..1 without any rider counter; properties outside the three
	/// listed return 0.
	/// </summary>
	private static float GetNormalizedBullStat(BullStats bull, BullStats.SimulationProperty property) {
		switch (property) {
			case BullStats.SimulationProperty.AGGRESSIVENESS:
				return Mathf.InverseLerp(0, MAX_AGGRESIVENESS, bull.simulationProperties.aggressiveness);
			case BullStats.SimulationProperty.AGILITY:
				return Mathf.InverseLerp(0, MAX_AGILITY, bull.simulationProperties.agility);
			case BullStats.SimulationProperty.POWER:
				return Mathf.InverseLerp(0, MAX_POWER, bull.simulationProperties.power);
			default:
				return 0;
		}
	}
	/// <summary>
	/// Rider counterpart of the bull normalization, pairing each rider property with its own
	/// maximum.
	/// </summary>
	private static float GetNormalizedRiderStat(RiderStats rider, RiderStats.SimulationProperty property) {
		switch (property) {
			case RiderStats.SimulationProperty.COMPOSURE:
				return Mathf.InverseLerp(0, MAX_COMPOSURE, rider.composure);
			case RiderStats.SimulationProperty.BALANCE:
				return Mathf.InverseLerp(0, MAX_BALANCE, rider.balance);
			case RiderStats.SimulationProperty.STRENGTH:
				return Mathf.InverseLerp(0, MAX_STRENGTH, rider.strength);
			default:
				return 0;
		}
	}

	/// <summary>
	/// Shared base for the minigame settings; being Serializable lets the concrete subclasses
	/// appear as nested fields in the asset.
	/// </summary>
	[Serializable]
	public abstract class Minigame {

		[Tooltip("Time between events"), SerializeField]
		private Range cooldown;
		[Tooltip("Time to act before failing an event"), SerializeField]
		private Range duration;
		[Range(0, 1), Tooltip("The relative rareness of this minigame (signature moves only)"), SerializeField]
		private float weight;

		/// <summary>
		/// Scales how much of the rider's matching stat is subtracted from the bull stat; 0 makes
		/// rider stats irrelevant.
		/// </summary>
		[SerializeField]
		private float riderStatCounterRatio;

		public Range Cooldown { get { return cooldown; } }
		public Range Duration { get { return duration; } }
		public float Weight { get { return weight; } }

		public float RiderStatCounterRatio { get { return riderStatCounterRatio; } }

		/// <summary>
		/// The base reports NONE; each concrete minigame overrides this with its own type.
		/// </summary>
		public virtual SimulationController.SimulationType SimulationType { get { return SimulationController.SimulationType.NONE; } }

		/// <summary>
		/// A more agile bull, after the rider's balance counter, gives a higher input to the
		/// cooldown range.
		/// </summary>
		public virtual float EvaluateCooldown(BullStats bull, RiderStats rider) {
			return Cooldown.Evaluate(GetNormalizedCounteredStat(bull, rider, BullStats.SimulationProperty.AGILITY));
		}
		/// <summary>
		/// Averages countered agility and power and inverts the result, e.g. agility 0.5 and power
		/// 1.0 give 1 - 0.75 = 0.25, so stronger bulls feed lower values into the duration range.
		/// </summary>
		public virtual float EvaluateDuration(BullStats bull, RiderStats rider) {
			return Duration.Evaluate(1 - (GetNormalizedCounteredStat(bull, rider, BullStats.SimulationProperty.AGILITY) + GetNormalizedCounteredStat(bull, rider, BullStats.SimulationProperty.POWER)) * 0.5f);
		}

		/// <summary>
		/// Subtracts the paired rider stat times riderStatCounterRatio, clamps to 0..MAX and
		/// normalizes: aggressiveness against composure, agility against balance, power against
		/// strength. Example: agility 3, balance 2, ratio 0.5 gives 3 - 1 = 2, normalized to 0.5.
		/// </summary>
		protected float GetNormalizedCounteredStat(BullStats bull, RiderStats rider, BullStats.SimulationProperty property) {
			switch (property) {
				case BullStats.SimulationProperty.AGGRESSIVENESS:
					return Mathf.InverseLerp(0, MAX_AGGRESIVENESS, Mathf.Clamp(bull.simulationProperties.aggressiveness - rider.GetSimulationProperty(RiderStats.SimulationProperty.COMPOSURE) * riderStatCounterRatio, 0, MAX_AGGRESIVENESS));
				case BullStats.SimulationProperty.AGILITY:
					return Mathf.InverseLerp(0, MAX_AGILITY, Mathf.Clamp(bull.simulationProperties.agility - rider.GetSimulationProperty(RiderStats.SimulationProperty.BALANCE) * riderStatCounterRatio, 0, MAX_AGILITY));
				case BullStats.SimulationProperty.POWER:
					return Mathf.InverseLerp(0, MAX_POWER, Mathf.Clamp(bull.simulationProperties.power - rider.GetSimulationProperty(RiderStats.SimulationProperty.STRENGTH) * riderStatCounterRatio, 0, MAX_POWER));
				default:
					return 0;
			}
		}
	}
	[Serializable]
	public class BalanceMinigame : Minigame {

		[Tooltip("Time to hold balance direction"), SerializeField]
		private float baseHoldTime = 0.5f;

		public float BaseBalanceHoldTime { get { return baseHoldTime; } }
		public override SimulationController.SimulationType SimulationType { get { return SimulationController.SimulationType.BALANCE; } }
	}
	[Serializable]
	public class TapMinigame : Minigame {

		[SerializeField]
		private Range baseDecayRate;
		[ClampedCurveAttribute(0, 0, 1, 1), SerializeField]
		private AnimationCurve baseDecayModifierCurve;
		[SerializeField]
		private float baseAddAmount = 0.05f;

		public float BaseAddAmount { get { return baseAddAmount; } }
		public Range BaseDecayRate { get { return baseDecayRate; } }
		public AnimationCurve BaseDecayModifierCurve { get { return baseDecayModifierCurve; } }

		public override SimulationController.SimulationType SimulationType { get { return SimulationController.SimulationType.SIGNATURE_MOVE_TAP; } }
		/// <summary>
		/// Unlike the base, duration here depends only on countered agility, so agility 0.25 gives
		/// input 0.75.
		/// </summary>
		public override float EvaluateDuration(BullStats bull, RiderStats rider) {
			return Duration.Evaluate(1 - GetNormalizedCounteredStat(bull, rider, BullStats.SimulationProperty.AGILITY));
		}

		//Evaluate decay rate per instance
		public float EvaluateDecayRate(BullStats bull, RiderStats rider) {
			// Stronger countered power lowers the input to the decay range, e.g. power 0.8 gives
			// 0.2.
			return BaseDecayRate.Evaluate(1 - GetNormalizedCounteredStat(bull, rider, BullStats.SimulationProperty.POWER));
		}
	}
	[Serializable]
	public class TimeMinigame : Minigame {

		[Tooltip("Percentage of hit area"), SerializeField]
		private Range hitArea;
		[Tooltip("Cycles per second"), SerializeField]
		private Range speed;

		public Range HitArea { get { return hitArea; } }
		public Range Speed { get { return speed; } }

		public override SimulationController.SimulationType SimulationType { get { return SimulationController.SimulationType.SIGNATURE_MOVE_TIME; } }

		/// <summary>
		/// Hit area uses inverted countered power, while speed below uses countered agility
		/// directly.
		/// </summary>
		public float EvaluateHitArea(BullStats bull, RiderStats rider) {
			return HitArea.Evaluate(1 - GetNormalizedCounteredStat(bull, rider, BullStats.SimulationProperty.POWER));
		}
		public float EvaluateSpeed(BullStats bull, RiderStats rider) {
			return Speed.Evaluate(GetNormalizedCounteredStat(bull, rider, BullStats.SimulationProperty.AGILITY));
		}
	}
	[Serializable]
	public class TimeDualMinigame : TimeMinigame {

		[Tooltip("The modifier for the stats applied to the secondary timing phase"), SerializeField]
		private Range secondaryModifier;

		public Range SecondaryModifier { get { return secondaryModifier; } }

		public override SimulationController.SimulationType SimulationType { get { return SimulationController.SimulationType.SIGNATURE_MOVE_TIMEDUAL; } }

		/// <summary>
		/// The second timing phase inherits hit area and speed evaluation and adds this modifier
		/// driven by countered aggressiveness.
		/// </summary>
		public float EvaluateSecondary(BullStats bull, RiderStats rider) {
			return SecondaryModifier.Evaluate(GetNormalizedCounteredStat(bull, rider, BullStats.SimulationProperty.AGGRESSIVENESS));
		}
	}
}
