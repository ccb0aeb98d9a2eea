/*
 * Plays the arena intro by flying the camera along one Bezier rail while aiming it at points on a
 * second rail for introTime, then tells the active tournament session that the intro is complete.
 * Initialize builds both curves from the serialized rail transforms. The camera routine runs a
 * tween whose callback samples both curves each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxroNix;
using UnityEngine;

public class IntroCamera : ArenaCamera {

  [SerializeField]
  protected float introTime = 1.5f;

  [SerializeField]
  protected List<Transform> cameraRailPoints;

  [SerializeField]
  protected List<Transform> cameraLookAtRail;

  private BezierCurve lookAtRail;
  private BezierCurve cameraRail;

  public override void Initialize() {
    base.Initialize();
    cameraRail = CreateBezierCurveOfRailpoints(cameraRailPoints);
    lookAtRail = CreateBezierCurveOfRailpoints(cameraLookAtRail);
  }

  protected override IEnumerator DoCameraRoutine() {
    yield return new WaitForTween(
        SingletonBehaviour<TweenTGManager>
        .Instance
        .StartTween(
            introTime,
            (float f) => {
              // Both rails are sampled at the same eased parameter, so the position and the aim
              // point move in step from start to end.
              transform.position = cameraRail.GetPoint(EasingUtility.Interpolate(0f, 1f, f));
              transform.LookAt(lookAtRail.GetPoint(EasingUtility.Interpolate(0f, 1f, f)));
            }));
    // Runs only after the tween wait finishes.
    FinishedIntro();
  }

  private void FinishedIntro() {
    SingletonBehaviour<TournamentManager>.Instance.ActiveSession.CompletedIntro();
  }

  protected override void OnDrawGizmos() {
    base.OnDrawGizmos();
    if (cameraLookAtRail == null || cameraLookAtRail.Count < 1) {
      return;
    }
    // The curve is rebuilt on every draw, so moving rail transforms in the editor shows at once
    // without Initialize.
    var gizmoRail = CreateBezierCurveOfRailpoints(cameraLookAtRail);
    var curPoint = gizmoRail.GetPoint(0f);
    var nextPoint = curPoint;
    Gizmos.color = Color.green;
    // Draws the look-at rail as ten straight segments between t = 0, 0.1, and so on up to 1.
    for (int i = 1; i <= 10; i++) {
      curPoint = nextPoint;
      nextPoint = gizmoRail.GetPoint(0.1f * i);
      Gizmos.DrawLine(curPoint, nextPoint);
    }
  }
}
