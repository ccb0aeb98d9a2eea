/*
 * Keeps a camera at the start of its rail and turns it toward the bull's CameraFocus through the
 * lazy look point. Initialize first places it at the rack's camera mount and builds the rail only
 * when rail points exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PenCamera : FollowCamera {

  [SerializeField]
  protected List<Transform> cameraRailPoints;

  protected IxroNix.BezierCurve cameraRail;

  public override void Initialize() {
    base.Initialize();
    transform.position = bullRack.CameraMount.position;
    if (cameraRailPoints.Count > 0) {
      cameraRail = CreateBezierCurveOfRailpoints(cameraRailPoints);
    }
  }

  public override void UpdateCamera(BullController bull) {
    // Without a focus transform, an error is logged and the look point stays where it was for this
    // frame.
    if (bull.CameraFocus == null) {
      Debug.LogError("CameraFocus not assigned for bull " + bull.name);
      return;
    }
    MoveLazyLookTowards(bull.CameraFocus.position);
  }

  protected override IEnumerator DoCameraRoutine() {
    while (true) {
    // Only the start of the rail is used, so the camera's position stays fixed while its aim
    // follows the bull.
    SetCamera(cameraRail.GetStart(), lazyLookAtPoint);
    SetFieldOfView(lazyLookAtPoint, DEFAULT_OBJ_HEIGHT);
    yield return null;
    }
  }
}
