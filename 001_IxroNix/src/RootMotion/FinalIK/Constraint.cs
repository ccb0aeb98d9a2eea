using System;
using UnityEngine;

namespace RootMotion.FinalIK {
	// Base class for a weighted Transform constraint.
	[System.Serializable]
	public abstract class Constraint {
		
		// The Transform to constrain.
		public Transform transform;

		// The weight of the constraint.
		public float weight;

		public bool isValid { get { return transform != null; }}
		public abstract void UpdateConstraint();
	}

	// Constrains the position of a Transform.
	[System.Serializable]
	public class ConstraintPosition: Constraint {

		// The position value to constrain to.
		public Vector3 position;

		public ConstraintPosition() {}
		public ConstraintPosition(Transform transform) {
			this.transform = transform;
		}
			
		// Blends the position of the Transform towards the target position by weight.
		public override void UpdateConstraint() {
			// A zero or negative weight leaves the Transform untouched. Lerp clamps its factor, so
			// weights above 1 act as 1.
			if (weight <= 0) return;
			if (!isValid) return;
			// A weight of 0.5 moves halfway each call, so calling it every frame approaches the
			// target without reaching it exactly.
			transform.position = Vector3.Lerp(transform.position, position, weight);
		}
	}

	// Constrains the rotation of a Transform.
	[System.Serializable]
	public class ConstraintRotation: Constraint {

		// The rotation value to constrain to.
		public Quaternion rotation;

		public ConstraintRotation() {}
		public ConstraintRotation(Transform transform) {
			this.transform = transform;
		}

		// Blends the rotation of the Transform towards the target rotation by weight.
		public override void UpdateConstraint() {
			// As with position, weights at or below zero skip the update, and Slerp clamps values
			// above 1.
			if (weight <= 0) return;
			if (!isValid) return;
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, weight);
		}
	}
}
