/*
 * Gives IK effectors a lagging, springy motion. Each Body keeps a lazy point that chases its
 * followed transform, and every modify pass adds the clamped, weighted gap between them to the
 * position offsets of the linked FBBIK effectors. Once all bodies have run, the thigh effectors
 * are pulled back inside a sphere placed around a constraint target, and then the offset limits
 * are applied. SetBodyConstraints must be called before offsets are modified, because the thigh
 * constraint reads the target transform.
 */
using System;
using UnityEngine;

namespace RootMotion.FinalIK {

  /// <summary>
  /// An object that chases its target in a delayed fashion.
  /// </summary>
  public class Inertia : OffsetModifier {

    [Serializable]
    public class Body {
      [Tooltip("The Transform to follow, can be any bone of the character")]
      public UnityEngine.Transform transform;

      [Serializable]
      public class EffectorLink {

        [Tooltip("Type of the FBBIK effector to use")]
        public FullBodyBipedEffector effector;

        [Tooltip("Weight of using this effector")]
        public float weight;

      }

      [Tooltip("The speed to follow the Transform")]
      public float speed = 10f;
      [Tooltip("The acceleration, smaller values means lazyer following")]
      public float acceleration = 3f;
      [Tooltip("Linking the body to effectors. One Body can be used to offset more than one effector")]
      public Body.EffectorLink[] effectorLinks;
      [Tooltip("Matching target velocity")]
      [Range(0f, 1f)]
      public float matchVelocity;
      [Tooltip("gravity applied to the Body")]
      public float gravity;

      /// <summary>
      /// Movement of the followed transform since the previous update.
      /// </summary>
      private Vector3 delta;
      /// <summary>
      /// World-space point that trails the followed transform.
      /// </summary>
      private Vector3 lazyPoint;
      private Vector3 direction;
      private Vector3 lastPosition;
      /// <summary>
      /// Makes the first Update call Reset, so the lazy point starts on the transform rather than
      /// at the origin.
      /// </summary>
      private bool firstUpdate = true;

      /// <summary>
      /// Snaps the lazy point and the last position onto the transform and zeroes the chase
      /// velocity; it does nothing while no transform is set.
      /// </summary>
      public void Reset() {
        if (transform == null) return;

        lazyPoint = transform.position;
        lastPosition = transform.position;
        direction = Vector3.zero;
      }

      public void Update(IKSolverFullBodyBiped solver, float weight, float clampMagnitude,
          UnityEngine.Transform bodyConstrainTarget, Vector3 bodyConstraintCenterOffset,
          float bodyConstraintRadius, float deltaTime) {
        if (transform == null) return;

        if (firstUpdate) {
          Reset();
          firstUpdate = false;
        }

        // The chase velocity blends toward the scaled gap. With a gap of 0.5 and deltaTime 0.02,
        // the target is 0.5 / 0.02 * 0.01 = 0.25, and acceleration 3 moves the velocity 6% of the
        // way there.
        direction = Vector3.Lerp(direction,
            (transform.position - lazyPoint) / deltaTime * 0.01f, deltaTime * acceleration);
        // With direction 0.25, deltaTime 0.02 and speed 10, the lazy point steps 0.05 units.
        lazyPoint += direction * deltaTime * speed;

        delta = transform.position - lastPosition;
        // With matchVelocity 1 the point moves fully with the transform's frame movement; with 0
        // it only chases.
        lazyPoint += delta * matchVelocity;

        // Gravity is applied per second on the y axis; a negative value makes the point sink.
        lazyPoint.y += gravity * deltaTime;

        // The clamp works on the offset from the transform; an offset of length 2 with a clamp of
        // 1.5 becomes 1.5 in the same direction.
        lazyPoint -= transform.position;
        lazyPoint = Vector3.ClampMagnitude(
            lazyPoint,
            clampMagnitude);
        lazyPoint += transform.position;

        // Offsets are added rather than assigned, so several bodies linked to one effector add
        // their offsets together.
        for (int i = 0; i < effectorLinks.Length; i++) {
          solver.GetEffector(effectorLinks[i].effector).positionOffset +=
              (lazyPoint - transform.position) * effectorLinks[i].weight * weight;
        }

        // Stored after use, so the next delta measures only the next frame's movement.
        lastPosition = transform.position;
      }

      public void Draw() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawCube(lazyPoint, Vector3.one * 0.1f);
        Gizmos.DrawLine(lazyPoint, lastPosition);
      }
    }

    [Tooltip("The array of Bodies")]
    public Body[] bodies;
    [Tooltip("The array of OffsetLimits")]
    public OffsetLimits[] limits;
    /// <summary>
    /// The constraint sphere's radius, center offset and target are set together through
    /// SetBodyConstraints.
    /// </summary>
    private float bodyConstraintRadius;
    private Vector3 bodyConstraintCenterOffset;
    private UnityEngine.Transform bodyConstraintTarget;
    /// <summary>
    /// Largest allowed distance between a lazy point and its transform.
    /// </summary>
    public float lazyPointClamp = 1.5f;

    public void SetBodyConstraints(UnityEngine.Transform bodyConstraintTarget,
        Vector3 bodyConstraintCenterOffset, float bodyConstraintRadius) {
      this.bodyConstraintTarget = bodyConstraintTarget;
      this.bodyConstraintCenterOffset = bodyConstraintCenterOffset;
      this.bodyConstraintRadius = bodyConstraintRadius;
    }

    public void ResetBodies() {
      foreach (Body body in bodies) {
        body.Reset();
      }
    }

    /// <summary>
    /// The thighs are constrained after every body has run, so the sphere bounds the summed
    /// offsets.
    /// </summary>
    protected override void OnModifyOffset() {
      foreach (Body body in bodies) {
        body.Update(ik.solver, weight, lazyPointClamp, bodyConstraintTarget,
            bodyConstraintCenterOffset, bodyConstraintRadius, deltaTime);
      }

      ConstrainEffectorOffset(FullBodyBipedEffector.RightThigh);
      ConstrainEffectorOffset(FullBodyBipedEffector.LeftThigh);

      ApplyLimits(limits);
    }

    private void ConstrainEffectorOffset(FullBodyBipedEffector e) {
      var effector = ik.solver.GetEffector(e);
      var current = effector.bone.position;
      // The offset is rewritten so that bone position plus offset lands inside the sphere.
      var target = ConstrainPosition(current + effector.positionOffset, bodyConstraintTarget,
          bodyConstraintCenterOffset, bodyConstraintRadius);
      effector.positionOffset = target - current;
    }

    private Vector3 ConstrainPosition(Vector3 pelvisPositon, UnityEngine.Transform constrainTarget,
        Vector3 constraintCenterOffset, float constraintRadius) {
      // The center offset is rotated by the target, so the sphere moves and turns with it.
      var center = constrainTarget.rotation * constraintCenterOffset + constrainTarget.position;
      var offset = pelvisPositon - center;
      // A point outside is moved onto the surface: with radius 0.2, a point 0.5 away ends up 0.2
      // away in the same direction.
      if (offset.sqrMagnitude > constraintRadius * constraintRadius) {
        return center + offset.normalized * constraintRadius;
      }
      return pelvisPositon;
    }

    /// <summary>
    /// Checks the bone position without its offset, drawing a red line from the clamped point when
    /// the bone lies outside the sphere.
    /// </summary>
    private void DrawConstraint(FullBodyBipedEffector e) {
      var center = bodyConstraintTarget.rotation *
          bodyConstraintCenterOffset + bodyConstraintTarget.position;
      Vector3 target = ik.solver.GetEffector(e).bone.position;
      Vector3 boundOffset = target - center;
      if (boundOffset.sqrMagnitude > bodyConstraintRadius * bodyConstraintRadius) {
        Gizmos.color = UnityEngine.Color.red;
        Vector3 clampedTarget = center + boundOffset.normalized * bodyConstraintRadius;
        Gizmos.DrawLine(clampedTarget, target);
        Gizmos.DrawWireSphere(clampedTarget, 0.03f);
      } else {
        Gizmos.color = UnityEngine.Color.green;
        Gizmos.DrawWireSphere(target, 0.015f);
      }
    }

    private void OnDrawGizmos() {
      // Nothing is drawn until a constraint target has been set.
      if (bodyConstraintTarget == null) return;

      DrawConstraint(FullBodyBipedEffector.RightThigh);
      DrawConstraint(FullBodyBipedEffector.LeftThigh);

      Vector3 center = bodyConstraintTarget.rotation * bodyConstraintCenterOffset +
          bodyConstraintTarget.position;
      Gizmos.color = UnityEngine.Color.blue;
      Gizmos.DrawWireSphere(center, bodyConstraintRadius);
      Color color = UnityEngine.Color.blue;
      // Draws a translucent fill at 20% of the outline's alpha.
      color.a *= 0.2f;
      Gizmos.color = color;
      Gizmos.DrawSphere(center, bodyConstraintRadius);
    }
  }
}
