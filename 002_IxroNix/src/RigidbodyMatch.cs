/*
 * Links one ragdoll body to the animated bone chosen by its part. Each LateUpdate blends the two
 * rotations toward each other with two weights, and for the root also their positions. The other
 * members let a controller switch the body between kinematic and simulated and set its velocity.
 */
using UnityEngine;

public class RigidbodyMatch : MonoBehaviour 
{
	public enum RagdollPart
	{
		UNDEFINED,
		PELVIS,
		HEAD,
		UPPERARM_L,
		UPPERARM_R,
		FOREARM_L,
		FOREARM_R,
		THIGH_L,
		THIGH_R,
		CALF_L,
		CALF_R,
		SPINE
	}
	[SerializeField]
	private	RagdollPart		part;
	
	[SerializeField]
	private bool			isRoot;
	
	[SerializeField]
	[Range(0,1)]
	[Tooltip("The strength of the physics correction")]
	private float			physicsMatchStrength = 1f;

	public bool IsRoot
	{
		get { return isRoot; }
		set { isRoot = value; }
	}
	
	[Range(0,1)]
	[Tooltip("Blends this toward target")]
	[SerializeField]
	private float			blendAnimation;
	
	[SerializeField]
	[Range(0,1)]
	[Tooltip("Blends target toward this")]
	private float			blendPhysics;
	
	public float BlendAnimation
	{
		get { return blendAnimation; }
		set { blendAnimation = value; }
	}
	
	public float BlendPhysics
	{
		get { return blendPhysics; }
		set { blendPhysics = value; }
	}

	private Transform		target;
	private Transform		localTransform;
	private CharacterJoint	joint;
	private Rigidbody		rb;
	
	private Vector3 		rootMotionVelocity;
	
	/// <summary>
	/// Non-root parts start kinematic and fully following animation; a root keeps its serialized
	/// values.
	/// </summary>
	private void Awake()
	{
		localTransform 	= GetComponent<Transform>();
		joint 			= GetComponent<CharacterJoint>();
		rb				= GetComponent<Rigidbody>();
		
		if (!isRoot)
		{
			rb.isKinematic = true;
			blendAnimation = 1;
			blendPhysics = 0;
		}
	}
	
	private void LateUpdate()
	{
		if (target != null)
		{
			// The ragdoll moves toward the bone first, then the bone toward the updated ragdoll;
			// with BlendAnimation 0 and BlendPhysics 1 the bone copies the ragdoll.
			localTransform.localRotation = Quaternion.Lerp(localTransform.localRotation, target.localRotation, BlendAnimation);
			target.localRotation = Quaternion.Lerp(target.localRotation, localTransform.localRotation, BlendPhysics);
			if (IsRoot)
			{
				// Position uses the opposite order: the bone moves toward the ragdoll first.
				target.position = Vector3.Lerp(target.position, localTransform.position, BlendPhysics);
				localTransform.position = Vector3.Lerp(localTransform.position, target.position, blendAnimation);
			}
		}
	}

	public void SetKinematic(bool state)
	{
		rb.isKinematic = state;
	}
	
	public void SetZeroVelocity()
	{
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
	}

	public void SetInitalVelocity(Vector3 velocity)
	{
		// VelocityChange adds this to the current velocity regardless of mass.
		rb.AddForce(velocity, ForceMode.VelocityChange);
	}
	
	public void DampVelocity(float modifier)
	{
		// Scales linear velocity only; angular velocity is untouched.
		rb.velocity *= modifier;
	}
	
	/// <summary>
	/// Copies the bone's world pose, so a target must already be assigned.
	/// </summary>
	public void SetToTarget()
	{
		localTransform.rotation = target.rotation;
		localTransform.position = target.position;
	}
	
	/// <summary>
	/// UNDEFINED leaves the target as it was, unset by default, which keeps LateUpdate from doing
	/// anything; SPINE uses the first spine bone.
	/// </summary>
	public void AssignTarget(RiderBipedReferences references)
	{
		switch (part)
		{
			case RagdollPart.PELVIS:
			target = references.pelvis;
			break;
			
			case RagdollPart.HEAD:
			target = references.head;
			break;
			
			case RagdollPart.UPPERARM_L:
			target = references.leftUpperArm;
			break;
			
			case RagdollPart.UPPERARM_R:
			target = references.rightUpperArm;
			break;
			
			case RagdollPart.FOREARM_L:
			target = references.leftForearm;
			break;
			
			case RagdollPart.FOREARM_R:
			target = references.rightForearm;
			break;
			
			case RagdollPart.THIGH_L:
			target = references.leftThigh;
			break;
			
			case RagdollPart.THIGH_R:
			target = references.rightThigh;
			break;
			
			case RagdollPart.CALF_L:
			target = references.leftCalf;
			break;
			
			case RagdollPart.CALF_R:
			target = references.rightCalf;
			break;
			
			case RagdollPart.SPINE:
			target = references.spine[0];
			break;
			
			default:
			break;
		}
	}
}
