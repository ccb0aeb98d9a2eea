/*
 * Spawns a rider's visual body, ties ragdoll bodies, full-body IK and inertia to its bones, and
 * keeps it seated on a bull. Init must run before MountTo, which must run before RiderFelloff,
 * because each step uses components or the bull cached by the one before. While mounted,
 * LateUpdate tracks how far the mount point moved, turns its tilt into animator lean values and
 * snaps the pelvis onto it. RiderFelloff starts a coroutine that hands the body over from
 * animation to physics, holds the bull by a hand joint for a while, then lets go.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;

public class RiderController : MonoBehaviour 
{
	private const float VELOCITY_CLAMP_TIME_FRACTION = 0.15f;
	[SerializeField]
	private Transform pelvis;
	[SerializeField]
	private ConfigurableJoint ragdollHand;
	
	// blends between moving the transform directly and using velocity control
	[SerializeField]
	[Range(0, 1)]
	private float globalPhysicsBlend;
	
	[Range(0, 1)]
	[SerializeField]
	private float globalAnimationBlend;	
	
	[SerializeField] 
	private float constraintRadius;

	private BullController		bull;
	
	// Private vars
	private static readonly int ANIMP_BACK 	= Animator.StringToHash("Back");
	private static readonly int ANIMP_SIDE  = Animator.StringToHash("Side");
	private static readonly int ANIMP_LIFT  = Animator.StringToHash("Lift");
	private static readonly int ANIMP_GORAGDOLL = Animator.StringToHash("GoRagdoll");
	private static readonly int ANIMP_EXITBOX = Animator.StringToHash("ExitBox");
	private static readonly int ANIMP_HANDSTATE = Animator.StringToHash("HandState");

	private Vector3 				mountPointLastPos   = Vector3.zero;
	private Vector3 				mountPointVelocity  = Vector3.zero;
	
	private static readonly Vector3 MOUNT_UP_AXIS	    = Vector3.down;
	private static readonly Vector3 MOUNT_BULL_AXIS     = Vector3.right;
	
	private Vector3 							lean;
	private Transform							targetTransform;
	private Transform							localTransform;
	private Animator							anim;
	private RigidbodyMatch[]					rbms;
	private RigidbodyMatch						pelvisRbm;
	private FullBodyBipedIK						fbbik;
	private Inertia								inertia;
	
	private Vector3								constraintCenterOffset;
	private Vector3								constraintAdjustment;
	
	/// <summary>
	/// Caches the components used by MountTo and the coroutine, then builds the body from the asset
	/// named in the stats.
	/// </summary>
	public void Init(RiderStats stats)
	{
		localTransform 	= GetComponent<Transform>();
		fbbik			= GetComponent<FullBodyBipedIK>();
		inertia 		= GetComponent<Inertia>();	
		SpawnAndConnectVisuals(stats.graphicAssetName);	
	}

	private void SpawnAndConnectVisuals(string graphicAsset)
	{
		GameObject body = Instantiate<GameObject>(SingletonBehaviour<AssetBundleManager>.Instance.GetGameObjectAsset(ResourceManager.GetFullPath(ResourceManager.AssetFolder.GAMEPLAY_PREFAB, graphicAsset)));
		Transform bodyTransform = body.GetComponent<Transform>();
		
		RiderVisuals visuals 	= body.GetComponent<RiderVisuals>();
		// Textures are replaced only when the manager flag is set and the bundle holds a
		// lowercased "_body" asset; the textures themselves are fetched with the name's original
		// case.
		if (SingletonBehaviour<AssetBundleManager>.Instance.dontLoadTextureFromAssetbundel && SingletonBehaviour<AssetBundleManager>.Instance.FindAssetInBundel(graphicAsset.ToLower() + "_body"))
		{
			RiderMaterial mat = body.GetComponent<RiderMaterial>();
			if (mat != null)
			{
				mat.SetBodyTexture(SingletonBehaviour<AssetBundleManager>.Instance.GetRiderTexture(graphicAsset + "_body"));
				mat.SetHeadTexture(SingletonBehaviour<AssetBundleManager>.Instance.GetRiderTexture(graphicAsset + "_head"));
			}
			else
			{
				Debug.LogError("Cant find Material on rider");
			}
		}

		anim 			= body.GetComponent<Animator>();
		
		// Assign Rigidbody to match ragdoll
		// Current Dev. state has left pelvis ragdoll intact, thus,
		// we break the matching hierarchy 
		rbms = GetComponentsInChildren<RigidbodyMatch>();
		// Each match gets its bone from the spawned body and starts inactive; if several are
		// marked root, the last one is kept as pelvisRbm.
		for (int i = 0; i < rbms.Length; i++)
		{
			if (rbms[i].IsRoot)
				pelvisRbm = rbms[i];
			
			// default to kinematic simulation
			rbms[i].gameObject.SetActive(false);
			rbms[i].AssignTarget(visuals.References);
			
		}
		
		// Parent visuals
		bodyTransform.SetParent(localTransform, false);
		bodyTransform.localPosition = Vector3.zero;
		bodyTransform.localRotation = Quaternion.identity;
		bodyTransform.localScale = Vector3.one;
		pelvis 		= visuals.References.pelvis;
		
		fbbik.SetReferences(visuals.References, visuals.References.spine[0]);
		// Assumes the inertia component has at least three bodies, filled in this order.
		inertia.bodies[0].transform = visuals.References.AssignedInertiaReferences.upperSpine;
		inertia.bodies[1].transform = visuals.References.AssignedInertiaReferences.leftHand;
		inertia.bodies[2].transform = visuals.References.AssignedInertiaReferences.lowerSpine;

		SetHand(true);
	}
	
	private void SetConstraints()
	{
		// MOUNT_UP_AXIS points down, so the offset is down by radius minus 0.1; with radius 0.5 it
		// is (0, -0.4, 0).
		constraintCenterOffset = (MOUNT_UP_AXIS * constraintRadius) - (MOUNT_UP_AXIS * 0.1f);
		inertia.SetBodyConstraints(bull.RiderMountPoint, constraintCenterOffset, constraintRadius);
	}
	
	public void MountTo(BullController bull)
	{
		this.bull = bull;
		// With no parent, localPosition is the world position, so the rider sits at the world
		// origin until the pelvis is snapped.
		localTransform.SetParent(null, false);
		localTransform.localPosition = Vector3.zero;
		localTransform.rotation = Quaternion.identity;
		
		// The right hand is pinned to the bull's hand point at full weight; the coroutine later
		// fades this to zero.
		fbbik.solver.rightHandEffector.target = bull.RiderHandPoint;
		fbbik.solver.rightHandEffector.positionWeight = 1 ;// Set hand weight to 100%
		inertia.weight = 1;
		SetHand(true); // Reconnect hand
		
		SetConstraints();
		// Snaps the pelvis now rather than waiting for the next LateUpdate.
		SetPelvisToTarget();
	}
	
	public void Release()
	{
		anim.SetTrigger(ANIMP_EXITBOX);
	}

	public void RiderFelloff(float holdTime)
	{
		StartCoroutine(DoPhysicsBlend(0.2f, 1f, holdTime));
	}

	/// <summary>
	/// The ragdoll first copies the animated pose, then physics is eased in over duration seconds
	/// while IK and inertia fade out, and finally the hand joint holds the bull for holdTime.
	/// </summary>
	private IEnumerator DoPhysicsBlend(float duration, float targetBlend, float holdTime)
	{	
		// Ragdollify all
		for (int i = 0; i < rbms.Length; i++) 
		{
			// Kinematic, still and fully animation-driven, so the bodies start exactly on the
			// animated bones.
			rbms[i].gameObject.SetActive(true);
			rbms[i].SetKinematic(true);
			rbms[i].SetZeroVelocity();
			rbms[i].BlendAnimation = 1f;
			rbms[i].BlendPhysics = 0f;
		}
		
		// The anchor is the bull's hand point expressed in the center collider's local space, so
		// the joint connects where the hand already is.
		ragdollHand.connectedBody = bull.CenterCollider.GetComponent<Rigidbody>();
		ragdollHand.connectedAnchor = bull.CenterCollider.transform.InverseTransformPoint(bull.RiderHandPoint.position);
		ragdollHand.xMotion = ConfigurableJointMotion.Free;
		ragdollHand.yMotion = ConfigurableJointMotion.Free;
		ragdollHand.zMotion = ConfigurableJointMotion.Free;
		
		// Waits one physics step so the newly active bodies exist in the simulation before the
		// animator switches to ragdoll.
		yield return new WaitForFixedUpdate();
		
		anim.SetTrigger(ANIMP_GORAGDOLL); // Trigger ragdoll
		
		// Blend in all physicsy things
		bool reEval 	= true;
		// Must tranfer base velocity from mount to ragdoll
		bool setVel 	= true; 
		
		float	t 		= 0;
		float 	start 	= Time.time;
		while (Time.time < start + duration)
		{
			// Raw progress is eased with ExpoOut; with duration 0.2, a sample 0.1 s in starts from
			// raw t 0.5.
			t = (Time.time - start) / duration;
			t = IxroNix.EasingUtility.Interpolate(0f, 1f, t, IxroNix.Easing.Mode.ExpoOut);
		
			for (int i = 0; i < rbms.Length; i++)
			{
				
				// Only on the first pass do bodies turn dynamic and, for non-root parts, receive
				// the mount point's last movement as an instant velocity change.
				if (setVel)
				{
					rbms[i].SetKinematic(false);
					rbms[i].SetZeroVelocity();
				}
				
				if (!rbms[i].IsRoot)
				{
					rbms[i].BlendAnimation = 0;
					rbms[i].BlendPhysics = Mathf.Lerp(0, targetBlend, t);
					if (setVel)
					{
						rbms[i].SetInitalVelocity(mountPointVelocity);
					}
				}
				else
				{
					rbms[i].BlendAnimation = 0;
					rbms[i].BlendPhysics = Mathf.Lerp(0, 1, t);
				}
			}
			
			// Clearing setVel here makes the velocity transfer happen exactly once.
			if (setVel)
			{
				setVel = false;
			}
			else if (reEval)
			{
				reEval = false;
			}
				
			// Remove IK
			fbbik.solver.rightHandEffector.positionWeight = Mathf.Lerp(1, 0, t);
			fbbik.solver.IKPositionWeight = Mathf.Lerp(1, 0, t);
			inertia.weight = Mathf.Lerp(1, 0, t);
			
			yield return new WaitForFixedUpdate();
		}
		
		// Disconnect hand
		SetHand(false);

		// Ball the hand
		ragdollHand.xMotion = ConfigurableJointMotion.Locked;
		ragdollHand.yMotion = ConfigurableJointMotion.Locked;
		ragdollHand.zMotion = ConfigurableJointMotion.Locked;

		// Wait n seconds
		yield return new WaitForSeconds(holdTime);
		
		// Let go of the bull
		ragdollHand.xMotion = ConfigurableJointMotion.Free;
		ragdollHand.yMotion = ConfigurableJointMotion.Free;
		ragdollHand.zMotion = ConfigurableJointMotion.Free;
		ragdollHand.connectedBody = null;
		
		// Snap to end values	
		for (int i = 0; i < rbms.Length; i++) 
		{
			rbms[i].BlendAnimation = 0;
			if (!rbms[i].IsRoot)
			{
				rbms[i].BlendPhysics = targetBlend;
			}
			else
			{
				rbms[i].BlendPhysics = 1;
			}
		}
		
		fbbik.solver.rightHandEffector.target = null;
		fbbik.solver.rightHandEffector.positionWeight = 0;
		fbbik.solver.IKPositionWeight = 0;
	}
	
	/// <summary>
	/// Copies the mount point's pose, turned 90 degrees about its local Z axis, onto the pelvis
	/// bone.
	/// </summary>
	private void SetPelvisToTarget()
	{
		if (bull != null && bull.RiderMountPoint != null)
		{
			pelvis.position = bull.RiderMountPoint.position;
			pelvis.rotation = (bull.RiderMountPoint.rotation * Quaternion.AngleAxis(90, Vector3.forward));
		}
	}
	
	private void SetHand(bool state)
	{
		anim.SetBool(ANIMP_HANDSTATE, state);
	}
	
	private void UpdateParameters()
	{
		anim.SetFloat(ANIMP_SIDE, lean.x);
		anim.SetFloat(ANIMP_LIFT, lean.y);
		anim.SetFloat(ANIMP_BACK, lean.z);
	}
	
	private void CalculateLean()
	{
		// A tilt whose flipped right axis rises 30 degrees gives dot 0.5, doubled to 1, so 30
		// degrees already reaches the clamp; lean.y is never set here and stays 0.
		float z =  Vector3.Dot(bull.RiderMountPoint.right * -1, Vector3.up);
		lean.z = Mathf.Clamp(z * 2, -1, 1);
		
		float x = Vector3.Dot(bull.RiderMountPoint.forward * -1, Vector3.up);
		lean.x = Mathf.Clamp(x * 2, -1, 1);
	}
	
	private void LateUpdate()
	{
		if (bull != null && bull.RiderMountPoint != null)
		{
			// First thing we must do is to calculate velocity of mountpoint
			mountPointVelocity = bull.RiderMountPoint.position - mountPointLastPos;
			mountPointLastPos = bull.RiderMountPoint.position;
			
			CalculateLean();
			UpdateParameters();
			SetPelvisToTarget();
		}
	}

	private void OnDrawGizmos()
	{
		if (bull == null)
			return;
		if (bull.RiderMountPoint == null)
			return;
		if (bull.CenterCollider == null)
			return;
	}
}
