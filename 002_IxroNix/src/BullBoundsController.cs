/*
 * Raises onExitedBullbounds when this object's trigger leaves a BoundsOuter collider, and
 * onEnteredBullbounds when it enters a BoundsInner one. Both callbacks must be assigned before
 * triggers fire, because they are invoked without a null check.
 */
using System;
using UnityEngine;

public class BullBoundsController : MonoBehaviour
{
	public Action<Collider> onExitedBullbounds;

	public Action<Collider> onEnteredBullbounds;

	private void Awake()
	{
		Collider component = base.gameObject.GetComponent<Collider>();
		// Unity sends trigger messages only when a Rigidbody is involved, so an object without a
		// collider gets a kinematic, gravity-free body and a trigger sphere of radius 0.25.
		if (component == null)
		{
			Rigidbody rigidbody = base.gameObject.AddComponent<Rigidbody>();
			rigidbody.useGravity = false;
			rigidbody.isKinematic = true;
			SphereCollider sphereCollider = base.gameObject.AddComponent<SphereCollider>();
			sphereCollider.radius = 0.25f;
			sphereCollider.isTrigger = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("BoundsOuter"))
		{
			onExitedBullbounds(other);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("BoundsInner"))
		{
			onEnteredBullbounds(other);
		}
	}
}
