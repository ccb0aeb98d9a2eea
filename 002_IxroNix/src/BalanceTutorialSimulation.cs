/*
 * Tutorial variant of the balance event that ignores the BalanceEngine and walks through
 * DIRECTIONS in order. UpdateSimulation returns true until every entry has been used. Each
 * GetEventRoutine call consumes one entry and places the bull at it. DoTutorialEvent has no time
 * limit and no failure path. It waits until the stick has spent one second in total on the target,
 * then shows success and clears currentEvent.
 */
using System.Collections;
using UnityEngine;

public class BalanceTutorialSimulation : BalanceSimulation
{
	/// <summary>
	/// Each entry passes through SnapDirection before it is shown, so the target the player sees is
	/// a sector centre rather than the exact vector.
	/// </summary>
	public static readonly Vector2[] DIRECTIONS = new Vector2[]
	{
		(Vector2.up + Vector2.left).normalized,
		(Vector3.down + Vector3.right).normalized,
		Vector3.left.normalized
	};

	private int tutorialStep;

	public override bool UpdateSimulation(float bullAnger)
	{
		if (tutorialStep < DIRECTIONS.Length)
		{
			return true;
		}
		return false;
	}

	protected override IEnumerator GetEventRoutine()
	{
		directionSnapped = DIRECTIONS[tutorialStep];
		bull.SimulationPosition = DIRECTIONS[tutorialStep];
		SnapDirection(ref directionSnapped);
		tutorialStep++;
		return DoTutorialEvent(directionSnapped, 1f);
	}

	private IEnumerator DoTutorialEvent(Vector2 direction, float holdTime)
	{
		balanceUI.Direction = direction.normalized;
		SimpleSingletonBehaviour<IngameUI>.Instance.TutorialBalance.Direction = direction.normalized;
		SimpleSingletonBehaviour<IngameUI>.Instance.TutorialBalance.SetActive(true);
		balanceUI.EnableHighlight();
		balanceUI.UIStart();
		SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceAttack(true);
		balanceUI.UITimeLeft(-1f);
		bool success = false;
		float heldTime = 0f;
		// heldTime is never reset when the stick leaves the target, so time on target adds up
		// across separate attempts.
		while (true)
		{
			float currentDelta = Vector2.Distance(direction.normalized, joyInput);
			SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceCounter(true);
			if (currentDelta < 0.3825f)
			{
				heldTime += Time.unscaledDeltaTime;
				if (heldTime > holdTime)
				{
					break;
				}
			}
			balanceUI.UIProgress(heldTime / holdTime, currentDelta * 0.5f);
			yield return null;
		}
		success = true;
		SingletonBehaviour<AudioManager>.Instance.PlayPiece(AudioManager.UI.BalanceSuccess);
		balanceUI.DisableHighlight(success);
		SimpleSingletonBehaviour<IngameUI>.Instance.TutorialBalance.SetActive(false);
		SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceAttack(false);
		SingletonBehaviour<AudioHandler>.Instance.PlaySoundReferenceCounter(false);
		yield return new WaitForExpression(() => balanceUI.IsBusy());
		// Cleared only after the wait on balanceUI.IsBusy has returned.
		currentEvent = null;
	}
}
