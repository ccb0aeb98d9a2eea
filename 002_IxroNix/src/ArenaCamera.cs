/*
 * Provides the base behaviour for arena cameras, which subclasses extend by overriding Initialize,
 * UpdateCamera, DoCameraRoutine, SetCamera and OnDrawGizmos. Setup stores the bull rack and camera
 * coordinator first. SetActiveAndStartCamera then shows or hides the camera and, when showing it,
 * restarts its routine. SetFieldOfView sizes the view around an object, and SetFieldOfViewOffset
 * eases an extra offset on top of it.
 */
using UnityEngine;
using IxroNix;
using System.Collections;
using System.Collections.Generic;

public class ArenaCamera : MonoBehaviour
{
    protected Camera thisCamera;
    protected Coroutine routine;
    protected BullRack bullRack;
    protected CameraCoordinator cameraCoordinator;
    protected float fovOffsetNormalized = 0f;
    [SerializeField] protected float fovOffsetMax = 10f;
    protected bool firstUpdate = true;
    protected int fovOffsetTween = -1;

    public void Setup (BullRack bullRack, CameraCoordinator cameraCoordinator)
    {
        this.bullRack = bullRack;
        this.cameraCoordinator = cameraCoordinator;
    }

    public virtual void Initialize() {}

    /// <summary>
    /// The old coroutine is stopped first, so only one routine runs per camera. firstUpdate and the
    /// field-of-view offset are reset on each activation.
    /// </summary>
    public void SetActiveAndStartCamera(bool setActive)
    {
        gameObject.SetActive(setActive);
        if (!setActive) return;
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        firstUpdate = true;
        routine = StartCoroutine(DoCameraRoutine());
        fovOffsetNormalized = 0f;
    }

    public virtual void UpdateCamera (BullController bull)
    {

    }

    protected virtual IEnumerator DoCameraRoutine ()
    {
        yield return 1;
    }

    protected virtual void SetCamera (Vector3 position, Vector3 lookAt, bool includeNoise = true)
    {
        transform.position = position;
        transform.LookAt(lookAt);
    }

    /// <summary>
    /// Uses the depth along the camera's forward axis. For example, height 2 at depth 5 gives
    /// atan(0.2) ≈ 0.197 rad, which is about 22.6°. Adding 10 gives 32.6°, and noise scales that to
    /// 29.3°–35.9°. The result is clamped to 10–45 before the offset is added. An object behind the
    /// camera gives a negative depth, which clamps to 10.
    /// </summary>
    protected void SetFieldOfView (Vector3 objectPosition, float objectHeight)
    {
        if (thisCamera == null) thisCamera = GetComponent<Camera>();
        Vector3 distFromObjToCam = objectPosition - transform.position;
        float d = Vector3.Dot(distFromObjToCam, transform.forward);
        float halfAngleRad = Mathf.Atan(objectHeight * 0.5f / d);
        float fov = halfAngleRad * 2f * Mathf.Rad2Deg;
        fov += 10f; //MARGIN
        fov *= 0.9f + Mathf.PerlinNoise(Time.time, 1f) * 0.2f;
        fov = Mathf.Clamp(fov, 10f, 45f);
        thisCamera.fieldOfView = fov + fovOffsetNormalized * fovOffsetMax;
    }

    /// <summary>
    /// Starts from the current offset, so a new tween carries on smoothly from wherever the last
    /// one stopped.
    /// </summary>
    public void SetFieldOfViewOffset (float normalized)
    {
        TweenTG.Stop(fovOffsetTween);
        float from = fovOffsetNormalized;
        SingletonBehaviour<TweenTGManager>.Instance.StartTween(-0.5f, (t) => {
            fovOffsetNormalized = EasingUtility.Interpolate(from, normalized, t, Easing.Mode.S2);
        }, () => {
            fovOffsetTween = -1;
        });
    }

    /// <summary>
    /// Copies world positions in list order, so the curve follows the transforms' order.
    /// </summary>
    protected BezierCurve CreateBezierCurveOfRailpoints (List<Transform> source)
    {
        List<Vector3> verts = new List<Vector3>();
        for (int i = 0; i < source.Count; i++)
        {
            verts.Add(source[i].position);
        }
        return new BezierCurve(verts);
    }

    protected virtual void OnDrawGizmos() {}
}
