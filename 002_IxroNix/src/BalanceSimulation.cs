/*
 * Runs a joystick balance event on top of GameplaySimulation. StartSimulationInternals reads the
 * cooldown, duration and hold time from the balancing settings. It also resets a BalanceEngine
 * with the bull's aggressiveness, agility and power. Each frame, UpdateSimulation steps that
 * engine, copies its position onto the bull, and returns true once the position is past threshold
 * and an anger-scaled cooldown has passed since lastEvent. GetEventRoutine turns the engine
 * position into a snapped target direction. DoEvent then times how long the stick, stored by
 * InputJoy, is held on that target, and scores the result before ending the event.
 */
using System;
using System.Collections;
using UnityEngine;

public class BalanceSimulation : GameplaySimulation
{
	protected BalanceControllerUI balanceUI;
	protected BalanceEngine balanceEngine;
	protected Vector2 joyInput;
	protected Vector2 directionSnapped;
	protected Vector2 directionSnappedLast;
	protected bool firstMove;
	protected float threshold;
	/// <summary>
	/// Default only until StartSimulationInternals overwrites it with BaseBalanceHoldTime.
	/// </summary>
	protected float holdTime = 1f;

	public override float Duration
	{
		get
		{
			return durationTime;
		}
	}

	public override void StartSimulationInternals()
	{
		balanceUI = (ui as BalanceControllerUI);
		cooldownTime = settings.Balancing.EvaluateCooldown(bullStats, riderStats);
		durationTime = settings.Balancing.EvaluateDuration(bullStats, riderStats);
		holdTime = settings.Balancing.BaseBalanceHoldTime;
		// The engine is created once and reused, so it is reset on every start instead of being
		// rebuilt.
		if (balanceEngine == null)
		{
			balanceEngine = new BalanceEngine();
		}
		balanceEngine.ResetSimulation();
		balanceEngine.SetParameters(bullStats.simulationProperties.aggressiveness, bullStats.simulationProperties.agility, bullStats.simulationProperties.power);
		lastEvent = Time.unscaledTime;
		firstMove = true;
	}

	protected override IEnumerator GetEventRoutine()
	{
		directionSnapped = balanceEngine.BullSimulationPos.normalized;
		SnapDirection(ref directionSnapped);
		// For unit vectors a dot product of about 1 means the same direction, so a repeat is
		// flipped to its opposite and two events in a row never ask for the same direction. The
		// first move skips this because directionSnappedLast holds no earlier target yet.
		if (!firstMove && Mathf.Approximately(Vector2.Dot(directionSnappedLast, directionSnapped), 1f))
		{
			directionSnapped *= -1f;
		}
		firstMove = false;
		directionSnappedLast = directionSnapped;
		return DoEvent(directionSnapped, durationTime, holdTime);
	}

	protected override InputUI.InputMethod GetInputMethod()
	{
		return InputUI.InputMethod.JOYSTICK;
	}

	protected override IngameUI.GameplayUI GetUIType()
	{
		return IngameUI.GameplayUI.BALANCE;
	}

	public override bool UpdateSimulation(float bullAnger)
	{
		balanceEngine.Update(Time.deltaTime);
		bull.SimulationPosition = balanceEngine.BullSimulationPos;
		// Comparing squared magnitude with threshold squared avoids a square root while giving the
		// same test for non-negative thresholds.
		if (balanceEngine.BullSimulationPos.sqrMagnitude > threshold * threshold && Time.unscaledTime > lastEvent + CalculateCooldown(bullAnger))
		{
			return true;
		}
		return false;
	}

	private float CalculateCooldown(float bullAnger)
	{
		// Anger 1 gives one cooldownTime and anger 0 gives two. For example, cooldownTime 2 and
		// anger 0.25 give 2 + 2 × 0.75 = 3.5 seconds.
		return cooldownTime + cooldownTime * (1f - bullAnger);
	}

	protected override void InputJoy(Vector2 newPos)
	{
		joyInput = newPos;
	}

	private IEnumerator DoEvent(Vector2 direction, float duration, float holdTime)
	{
		balanceUI.Direction = direction.normalized;
		yield return simController.StartCoroutine(StartEventInternal(false, string.Empty));
		success = false;
		bool heldLastFrame = false;
		float heldTime = 0f;
		float notHeldTime = 0f;
		float startTime = Time.unscaledTime;
		SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceAttack(true);
		// The loop runs past duration while the stick was on target last frame, so a hold begun
		// before time runs out can still finish.
		while (Time.unscaledTime < startTime + duration || heldLastFrame)
		{
			// The target is a unit vector. For a stick at full deflection, a distance under 0.3825
			// means within about 22 degrees of it, since 2·sin(11°) ≈ 0.38.
			float currentDelta = Vector2.Distance(direction.normalized, joyInput);
			if (currentDelta < 0.3825f)
			{
				SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceCounter(true);
				heldTime += Time.unscaledDeltaTime;
				heldLastFrame = true;
				balanceUI.UITimeLeft(-1f);
				if (heldTime > holdTime)
				{
					success = true;
					break;
				}
			}
			else
			{
				notHeldTime += Time.unscaledDeltaTime;
				heldLastFrame = false;
				SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceCounter(false);
				balanceUI.UITimeLeft(Mathf.Max(startTime + duration - Time.unscaledTime, 0f));
			}
			balanceUI.UIProgress(heldTime / holdTime, currentDelta * 0.5f);
			yield return null;
		}
		float normalizedScore = 0f;
		if (success)
		{
			// The score is one minus the share of duration spent off target. For example, duration
			// 4 with 1 second off target gives 0.75.
			normalizedScore = 1f - notHeldTime / duration;
			SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.BalanceSuccess);
			if (normalizedScore > 0.3f && SingletonBehaviour<TournamentManager>.Instance.ActiveSession != null && SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CurrentSessionState == TournamentSession.SessionState.BullRiding)
			{
				SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.ShortCheer);
				SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceAttack();
				SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceCounter();
			}
		}
		else
		{
			SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.Effect.CROWD_DISAPPOINTED);
			SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.FailBoom);
			SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceAttack();
			SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceCounter();
		}
		SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceAttack();
		SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceCounter();
		yield return simController.StartCoroutine(EndEventInternal(false, success, normalizedScore));
	}

	/// <summary>
	/// Floors the angle to the start of its snapDeg sector and adds half a sector, so the result is
	/// always a sector centre. With 45°, an input at 5.7° becomes 22.5°, and an axis is never
	/// returned. A zero vector gives Atan2(0,0) = 0 and also ends up at 22.5°.
	/// </summary>
	protected void SnapDirection(ref Vector2 dir, float snapDeg = 45f)
	{
		float snapRad = snapDeg * ((float)Math.PI / 180f);
		float angle = Mathf.Atan2(dir.y, dir.x);
		angle = Mathf.Floor(angle / snapRad) * snapRad + snapRad * 0.5f;
		dir.Set(Mathf.Cos(angle), Mathf.Sin(angle));
	}
}
