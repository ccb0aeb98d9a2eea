/*
 * Holds inspector-assigned animation data for the bull's movement. The fields are grouped under
 * headers for light spins, heavy spins, runs, run kicks and jump-outs. Every group except jump-out
 * has a left, forward and right entry. Jump-out has only right and left, plus two AnimationCurve
 * fields. The fields are private and serialized, so they are set in the asset and exposed only
 * through read-only getters. BullController passes the asset on to BullMovement.Init.
 */
using UnityEngine;

public class BullAnimationsSettings : ScriptableObject
{
	/// <summary>
	/// Each BullMovement.AnimationDelta value is filled in on the asset in the inspector. Any left
	/// unassigned stays at its default.
	/// </summary>
	[SerializeField]
	[Header("SpinLight")]
	private BullMovement.AnimationDelta spinLightLeft;

	[SerializeField]
	private BullMovement.AnimationDelta spinLightForward;

	[SerializeField]
	private BullMovement.AnimationDelta spinLightRight;

	[SerializeField]
	[Header("SpinHevy")]
	private BullMovement.AnimationDelta spinHeavyLeft;

	[SerializeField]
	private BullMovement.AnimationDelta spinHeavyForward;

	[SerializeField]
	private BullMovement.AnimationDelta spinHeavyRight;

	[SerializeField]
	[Header("Run")]
	private BullMovement.AnimationDelta runLeft;

	[SerializeField]
	private BullMovement.AnimationDelta runForward;

	[SerializeField]
	private BullMovement.AnimationDelta runRight;

	[SerializeField]
	[Header("RunKick")]
	private BullMovement.AnimationDelta runLeftKick;

	[SerializeField]
	private BullMovement.AnimationDelta runForwardKick;

	[SerializeField]
	private BullMovement.AnimationDelta runRightKick;

	/// <summary>
	/// The jump-out group has no forward entry, unlike the other groups.
	/// </summary>
	[SerializeField]
	[Header("JumpOut")]
	private BullMovement.AnimationDelta jumpOutRight;

	[SerializeField]
	private BullMovement.AnimationDelta jumpOutLeft;

	/// <summary>
	/// Only these two fields are AnimationCurve instead of AnimationDelta. What they are evaluated
	/// against is decided by the code that reads them.
	/// </summary>
	[SerializeField]
	private AnimationCurve jumpOutForwardVelocityCurve;

	[SerializeField]
	private AnimationCurve jumpOutTurnRateCurve;

	public BullMovement.AnimationDelta SpinLightLeft
	{
		get
		{
			return spinLightLeft;
		}
	}

	public BullMovement.AnimationDelta SpinLightForward
	{
		get
		{
			return spinLightForward;
		}
	}

	public BullMovement.AnimationDelta SpinLightRight
	{
		get
		{
			return spinLightRight;
		}
	}

	public BullMovement.AnimationDelta SpinHeavyLeft
	{
		get
		{
			return spinHeavyLeft;
		}
	}

	public BullMovement.AnimationDelta SpinHeavyForward
	{
		get
		{
			return spinHeavyForward;
		}
	}

	public BullMovement.AnimationDelta SpinHeavyRight
	{
		get
		{
			return spinHeavyRight;
		}
	}

	public BullMovement.AnimationDelta RunLeft
	{
		get
		{
			return runLeft;
		}
	}

	public BullMovement.AnimationDelta RunForward
	{
		get
		{
			return runForward;
		}
	}

	public BullMovement.AnimationDelta RunRight
	{
		get
		{
			return runRight;
		}
	}

	public BullMovement.AnimationDelta RunLeftKick
	{
		get
		{
			return runLeftKick;
		}
	}

	public BullMovement.AnimationDelta RunForwardKick
	{
		get
		{
			return runForwardKick;
		}
	}

	public BullMovement.AnimationDelta RunRightKick
	{
		get
		{
			return runRightKick;
		}
	}

	public BullMovement.AnimationDelta JumpOutRight
	{
		get
		{
			return jumpOutRight;
		}
	}

	public BullMovement.AnimationDelta JumpOutLeft
	{
		get
		{
			return jumpOutLeft;
		}
	}

	public AnimationCurve JumpOutForwardVelocityCurve
	{
		get
		{
			return jumpOutForwardVelocityCurve;
		}
	}

	public AnimationCurve JumpOutTurnRateCurve
	{
		get
		{
			return jumpOutTurnRateCurve;
		}
	}
}
