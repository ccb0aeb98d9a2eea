/*
 * Drives the bull's Animator and root motion. Init caches components, builds BullMovement and
 * BullMovementOverride, and loads the material, horns and animator controller. Release starts
 * DoMainLoop, which triggers the box exit and polls until the Navigation state. After that, each
 * frame it eases currentDirection toward SimulationPosition, which simulations such as
 * BalanceSimulation write, or lets the override steer, then writes it to the Turn, Kick and
 * Forward parameters. LateUpdate reads those parameters back and passes them to the BullMovement
 * update that matches the current animator state. Signature moves freeze steering, fade a motion
 * modifier, and turn the bull toward the camera.
 */
using System;
using System.Collections;
using IxroNix;
using UnityEngine;

public class BullController : MonoBehaviour
{
	[SerializeField]
	[Header("Bull")]
	private Transform rootBone;

	[SerializeField]
	private SkinnedMeshRenderer meshRenderer;

	[SerializeField]
	private Transform hornAnchor;

	[SerializeField]
	[Header("Rider")]
	private Transform riderMountPoint;

	[SerializeField]
	private Transform riderHandPoint;

	[SerializeField]
	private Transform cameraFocus;

	[SerializeField]
	private CapsuleCollider centerCollider;

	[Header("Behaviour")]
	[SerializeField]
	private float currentDirectionSmoothTime = 0.3f;

	private Transform centerColliderTransform;

	private Vector3 simulationPosition;

	/// <summary>
	/// Packs animator drive: x feeds Turn, y feeds Kick, z feeds Forward.
	/// </summary>
	private Vector3 currentDirection;

	/// <summary>
	/// Per-component velocity state that Mathf.SmoothDamp needs between calls. It must persist
	/// across frames.
	/// </summary>
	private Vector3 currentDirectionVelocity;

	private Vector3 jumpoutTarget;

	private bool isLeftRack;

	private Animator anim;

	private Transform localTransform;

	private BullMovement movement;

	private BullMovementOverride movementOverride;

	private bool isDoingSignatureMove;

	private CameraCoordinator cameraCoordinator;

	private Action<float> onSignatureSlowmotion;

	/// <summary>
	/// Eased from 1 toward 0 over two seconds by DoSignatureMoveLerp. It is read only while the
	/// animator is in the SignatureMove state.
	/// </summary>
	private float signatureMoveEnterMotionMod;

	/// <summary>
	/// The lower bound LateUpdate adds to the facing dot product, so turning continues until the
	/// bull is nearly facing the camera.
	/// </summary>
	private const float ROTATION_ADJUSTMENT_MIN = 0.25f;

	/// <summary>
	/// Parameter hashes are computed once so per-frame animator calls avoid string lookups.
	/// </summary>
	private static readonly int ANIMP_TURN = Animator.StringToHash("Turn");

	private static readonly int ANIMP_FORWARD = Animator.StringToHash("Forward");

	private static readonly int ANIMP_KICK = Animator.StringToHash("Kick");

	private static readonly int ANIMP_EXITBOX = Animator.StringToHash("ExitBox");

	private static readonly int ANIMP_EXITLEFT = Animator.StringToHash("ExitLeft");

	private static readonly int ANIMP_EXIT_TRANSITION = Animator.StringToHash("ExitTransition");

	private static readonly int ANIMP_EXIT_PROGRESS = Animator.StringToHash("ExitProgress");

	private static readonly int ANIMP_SIGNATUREMOVE = Animator.StringToHash("SignatureMove");

	private static readonly int ANIMP_SIGNATUREMOVE_EXIT = Animator.StringToHash("SignatureMoveExit");

	private static readonly int ANIMP_AXIS_OFFSET = Animator.StringToHash("AxisOffset");

	/// <summary>
	/// These compare against fullPathHash, so they carry the "Base." layer prefix and must match
	/// the state names in the animator controller.
	/// </summary>
	private static readonly int ANIMS_BOXIDLE = Animator.StringToHash("Base.BoxIdle");

	private static readonly int ANIMS_BOXEXIT_LEFT = Animator.StringToHash("Base.BoxExitLeft");

	private static readonly int ANIMS_BOXEXIT_RIGHT = Animator.StringToHash("Base.BoxExitRight");

	private static readonly int ANIMS_NAVIGATION = Animator.StringToHash("Base.Navigation");

	private static readonly int ANIMS_SIGNATUREMOVE = Animator.StringToHash("Base.SignatureMove");

	public Transform RootBone
	{
		get
		{
			return rootBone;
		}
	}

	public Transform RiderMountPoint
	{
		get
		{
			return riderMountPoint;
		}
	}

	public Transform RiderHandPoint
	{
		get
		{
			return riderHandPoint;
		}
	}

	public Transform CameraFocus
	{
		get
		{
			return cameraFocus;
		}
	}

	public CapsuleCollider CenterCollider
	{
		get
		{
			return centerCollider;
		}
	}

	public Transform CenterColliderTransform
	{
		get
		{
			// Cached on first access. It needs centerCollider to be assigned.
			if (centerColliderTransform == null)
			{
				centerColliderTransform = centerCollider.GetComponent<Transform>();
			}
			return centerColliderTransform;
		}
	}

	public Vector3 SimulationPosition
	{
		get
		{
			return simulationPosition;
		}
		set
		{
			simulationPosition = value;
		}
	}

	public Action<float> OnSignatureSlowmotion
	{
		get
		{
			return onSignatureSlowmotion;
		}
		set
		{
			onSignatureSlowmotion = value;
		}
	}

	/// <summary>
	/// Must run before Release and before the first LateUpdate, because both use anim and movement
	/// without null checks.
	/// </summary>
	public void Init(BullStats stats, BullAnimationsSettings animSettings, Vector3 jumpoutTarget, BoxCollider innerBounds, CameraCoordinator cameraCoordinator, bool isLeftRack)
	{
		localTransform = GetComponent<Transform>();
		anim = GetComponent<Animator>();
		this.cameraCoordinator = cameraCoordinator;
		this.jumpoutTarget = jumpoutTarget;
		this.isLeftRack = isLeftRack;
		movement = new BullMovement();
		movement.Init(localTransform, rootBone, animSettings);
		movementOverride = new BullMovementOverride();
		movementOverride.Init(localTransform, innerBounds);
		SetupDynamics(stats);
	}

	private void SetupDynamics(BullStats stats)
	{
		meshRenderer.material = SingletonBehaviour<AssetBundleManager>.Instance.GetMaterialAsset(ResourceManager.GetFullPath(ResourceManager.AssetFolder.MATERIAL, stats.graphicAssetName));
		// The body texture is replaced from the bundle only when the manager's flag is set and an
		// asset with the lower-cased name exists.
		if (SingletonBehaviour<AssetBundleManager>.Instance.dontLoadTextureFromAssetbundel && SingletonBehaviour<AssetBundleManager>.Instance.FindAssetInBundel(stats.graphicAssetName.ToLower()))
		{
			meshRenderer.material.mainTexture = SingletonBehaviour<AssetBundleManager>.Instance.GetBullTexture(stats.graphicAssetName);
		}
		// The horns load asynchronously. Reading meshRenderer.material gives the renderer's own
		// instance, so the horns share whatever material the body has when the prefab arrives.
		SingletonBehaviour<ResourceManager>.Instance.LoadAssetAsync<GameObject>(ResourceManager.GetFullPath(ResourceManager.AssetFolder.HORNS, stats.graphicAssetName), delegate(GameObject hornPrefab)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(hornPrefab);
			gameObject.transform.SetParent(hornAnchor, false);
			gameObject.transform.localEulerAngles = Vector3.zero;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.GetComponent<MeshRenderer>().material = meshRenderer.material;
		});
		// The animator controller depends on the bull's signature move, so it is chosen per bull
		// instead of shared.
		anim.runtimeAnimatorController = SingletonBehaviour<ResourceManager>.Instance.GetBullAnimator(stats.simulationProperties.signatureMove);
	}

	public void Release()
	{
		StartCoroutine(DoMainLoop());
	}

	public void RiderFelloff()
	{
	}

	public void SignatureMoveEnter()
	{
		isDoingSignatureMove = true;
		anim.SetTrigger(ANIMP_SIGNATUREMOVE);
		// Setting the flag makes DoMainLoop stop steering. The two-second lerp runs on its own
		// coroutine alongside the loop.
		StartCoroutine(DoSignatureMoveLerp(2f));
	}

	private IEnumerator DoSignatureMoveLerp(float duration)
	{
		float startTime = Time.unscaledTime;
		while (startTime + duration > Time.unscaledTime)
		{
			float t = (Time.unscaledTime - startTime) / duration;
			signatureMoveEnterMotionMod = EasingUtility.Interpolate(1f, 0f, t, Easing.Mode.easeInCubic);
			yield return null;
		}
	}

	public void SignatureMoveExit()
	{
		isDoingSignatureMove = false;
		anim.SetTrigger(ANIMP_SIGNATUREMOVE_EXIT);
	}

	public void SignatureSlowmotionEnter(float forTime)
	{
		// Forwards only when a subscriber is set. Without one, the request is dropped.
		if (OnSignatureSlowmotion != null)
		{
			OnSignatureSlowmotion(forTime);
		}
	}

	public Vector3 GetPredictedPosition(float seconds)
	{
		if (movement != null)
		{
			return movement.GetPredictedPosition(seconds);
		}
		// Before Init there is no movement, so this falls back to the current position.
		return base.transform.position;
	}

	private int GetCurrentAnimationState()
	{
		return anim.GetCurrentAnimatorStateInfo(0).fullPathHash;
	}

	private IEnumerator DoMainLoop()
	{
		movement.InitJumpOut(isLeftRack);
		anim.SetTrigger(ANIMP_EXITBOX);
		movementOverride.MoveTo(jumpoutTarget);
		// Gives Forward a starting value of 0.35 during the box exit. Once navigation begins,
		// UpdateCurrentPositionToSimulation decays it to 0.
		currentDirection.z = 0.35f;
		bool inNavigation = false;
		while (true)
		{
			if (inNavigation)
			{
				// During a signature move the continue also skips UpdateParameters, so Turn, Kick
				// and Forward stay frozen at their last values.
				if (isDoingSignatureMove)
				{
					yield return null;
					continue;
				}
				// The smoothed simulation values are written every frame first. When the override
				// wants control, it overwrites x and z, and Kick keeps the smoothed y.
				movementOverride.Check();
				UpdateCurrentPositionToSimulation();
				if (movementOverride.WantsControl)
				{
					UpdateOverride();
				}
			}
			else
			{
				// Polls until the animator reaches Navigation. inNavigation then stops the
				// polling, so the session is told about the release once.
				int animHash = GetCurrentAnimationState();
				if (animHash == ANIMS_NAVIGATION)
				{
					if (SingletonBehaviour<TournamentManager>.InstanceExists())
					{
						SingletonBehaviour<TournamentManager>.Instance.ActiveSession.BullReleased();
					}
					inNavigation = true;
				}
			}
			UpdateParameters();
			yield return null;
		}
	}

	private void UpdateOverride()
	{
		movementOverride.Update(delegate(float forward, float turn)
		{
			currentDirection.x = turn;
			currentDirection.z = forward;
		});
	}

	private void UpdateCurrentPositionToSimulation()
	{
		currentDirection.x = Mathf.SmoothDamp(currentDirection.x, simulationPosition.x, ref currentDirectionVelocity.x, currentDirectionSmoothTime);
		currentDirection.y = Mathf.SmoothDamp(currentDirection.y, simulationPosition.y, ref currentDirectionVelocity.y, currentDirectionSmoothTime);
		// Forward is driven toward 0, with twice the smoothing time, instead of following the
		// simulation.
		currentDirection.z = Mathf.SmoothDamp(currentDirection.z, 0f, ref currentDirectionVelocity.z, currentDirectionSmoothTime * 2f);
	}

	private void UpdateParameters()
	{
		anim.SetFloat(ANIMP_TURN, currentDirection.x);
		anim.SetFloat(ANIMP_KICK, currentDirection.y);
		anim.SetFloat(ANIMP_FORWARD, currentDirection.z);
	}

	/// <summary>
	/// Also reads ExitProgress, ExitTransition and AxisOffset, which this class never sets, so
	/// their values come from the animator controller itself.
	/// </summary>
	private void Populate(ref BullMovement.BlendSettings blendSettings)
	{
		blendSettings.forward = anim.GetFloat(ANIMP_FORWARD);
		blendSettings.turn = anim.GetFloat(ANIMP_TURN);
		blendSettings.kick = anim.GetFloat(ANIMP_KICK);
		blendSettings.exitProgress = anim.GetFloat(ANIMP_EXIT_PROGRESS);
		blendSettings.exitTrans = anim.GetFloat(ANIMP_EXIT_TRANSITION);
		blendSettings.axisOffset = anim.GetFloat(ANIMP_AXIS_OFFSET);
	}

	private void OnDrawGizmos()
	{
		if (movement != null)
		{
			movement.DrawGizmos();
		}
		if (movementOverride != null)
		{
			movementOverride.DrawGizmos();
		}
		// Cyan shows the camera's forward flattened onto the ground plane. Blue shows the bull's
		// forward.
		if (!(cameraCoordinator == null) && !(cameraCoordinator.ActiveCamera == null))
		{
			Vector3 forward = cameraCoordinator.ActiveCamera.transform.forward;
			forward = Vector3.ProjectOnPlane(forward, Vector3.up).normalized;
			Gizmos.color = Color.cyan;
			GizmosTG.DrawDirectionWOpposite(base.transform.position, forward);
			Gizmos.color = Color.blue;
			GizmosTG.DrawDirectionWOpposite(base.transform.position, base.transform.forward);
		}
	}

	/// <summary>
	/// Runs after the animator update for the frame. Any state other than the five listed gets no
	/// BullMovement update.
	/// </summary>
	private void LateUpdate()
	{
		int currentAnimationState = GetCurrentAnimationState();
		if (currentAnimationState == ANIMS_BOXIDLE || currentAnimationState == ANIMS_NAVIGATION || currentAnimationState == ANIMS_BOXEXIT_LEFT || currentAnimationState == ANIMS_BOXEXIT_RIGHT || currentAnimationState == ANIMS_SIGNATUREMOVE)
		{
			BullMovement.BlendSettings blendSettings = default(BullMovement.BlendSettings);
			Populate(ref blendSettings);
			if (currentAnimationState == ANIMS_BOXIDLE)
			{
				movement.UpdateIdle(blendSettings);
			}
			else if (currentAnimationState == ANIMS_BOXEXIT_LEFT || currentAnimationState == ANIMS_BOXEXIT_RIGHT)
			{
				movement.UpdateJumpOut(blendSettings);
			}
			else if (currentAnimationState == ANIMS_NAVIGATION)
			{
				movement.UpdateNavigation(blendSettings);
			}
			else if (currentAnimationState == ANIMS_SIGNATUREMOVE)
			{
				movement.UpdateNavigation(blendSettings, signatureMoveEnterMotionMod);
				Vector3 forward = cameraCoordinator.ActiveCamera.transform.forward;
				forward = Vector3.ProjectOnPlane(forward, Vector3.up).normalized;
				// Looking along the reversed camera forward turns the bull to face the camera. The
				// rate is (dot + 0.25) × 20 degrees per second: 25°/s when facing away from the
				// camera and 5°/s at a right angle. Turning stops once the dot drops to −0.25 or
				// below. Unscaled time keeps this rate steady during slow motion.
				float num = Vector3.Dot(forward, localTransform.forward);
				if (num + ROTATION_ADJUSTMENT_MIN > 0f)
				{
					Quaternion targetRotation = Quaternion.LookRotation(forward * -1f);
					localTransform.rotation = Quaternion.RotateTowards(localTransform.rotation, targetRotation, (num + ROTATION_ADJUSTMENT_MIN) * 20f * Time.unscaledDeltaTime);
				}
			}
		}
	}
}
