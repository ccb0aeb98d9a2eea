/*
 * Keeps a follow camera at a fixed ground height. Each frame it pushes the camera out horizontally
 * to at least minDistance from the lazy look point, then either aims it or hands control to the
 * far camera once it leaves the ground bounds.
 */
using System.Collections;
using UnityEngine;

public class GroundCamera : FollowCamera {

  protected readonly Vector3 GROUND_OFFSET = Vector3.up * 0.9f;

  [SerializeField]
  private float minDistance;

  public override void Initialize() {
    base.Initialize();
    // Starts at the rack's dynamic start position, but at the ground height.
    cameraPosition = bullRack.GetDynamicCameraStartPosition();
    cameraPosition.y = GROUND_OFFSET.y;
  }

  protected override IEnumerator DoCameraRoutine() {
    while (true) {
      // Compares squared lengths; with minDistance 3, a camera 2 units away is pushed out.
      if ((lazyLookAtPoint - cameraPosition).sqrMagnitude < minDistance * minDistance) {
        // Flattens the offset onto the horizontal plane and scales it to minDistance, so the
        // camera keeps its bearing around the look point.
        cameraPosition = (lazyLookAtPoint
                         + Vector3.ProjectOnPlane(cameraPosition - lazyLookAtPoint, Vector3.up)
                         .normalized
                         * minDistance);
        cameraPosition.y = GROUND_OFFSET.y;
      }
      // Outside the ground bounds the far camera takes over instead of this one being positioned.
      if (!cameraCoordinator.GroundBounds.bounds.Contains(cameraPosition)) {
        cameraCoordinator.GotoFarCamera();
      } else {
        SetCamera(cameraPosition, lazyLookAtPoint);
        SetFieldOfView(lazyLookAtPoint, DEFAULT_OBJ_HEIGHT);
      }
      yield return null;
    }
  }

  protected override void OnDrawGizmos() {
    base.OnDrawGizmos();
    Gizmos.color = Color.grey;
    IxroNix.GizmosTG.DrawTransparentSphere(transform.position, minDistance);
  }
}
