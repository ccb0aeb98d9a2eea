/*
 * Holds the camera at the position it had when initialized and turns it toward a lagging look-at
 * point that chases a spot ahead of the bull. UpdateCamera, called each frame by the coordinator,
 * sets the target from the bull's predicted position and eases the lagging point toward it. The
 * camera routine then places the camera with shake and hand-held sway, aims it at the lagging
 * point and sets the field of view. ShakeCamera starts a tween that drives the shake strength.
 */
using UnityEngine;

public class FollowCamera : ArenaCamera
{
    protected const float MAX_PREDICTION = 0.25f;
    protected const float DEFAULT_OBJ_HEIGHT = 2.5f;

    [SerializeField]
    protected AnimationCurve shakeFallOff = new AnimationCurve();
    [SerializeField]
    protected AnimationCurve moveSpeedCurve = new AnimationCurve();

    [SerializeField]
    protected float moveSpeedMax = 10f;
    [SerializeField]
    protected float moveSpeedMaxDelta = 3f; // Last delta
    [SerializeField]
    protected float maxMoveDistance = 2.5f; // Distance at which lookAtPoint starts moving at 100%
    [SerializeField]
    protected float minMoveDistance;

    protected readonly Vector3 LOOK_OFFSET = Vector3.up * 1.5f;

    protected float shakeMagnitude;
    protected int shakeTweenID = -1;
    protected Vector3 shakeOffset;
    protected Vector3 shakeOffsetPosition;
    protected Vector3 perlinOffset;

    protected float previousMoveSpeed;

    protected Vector3 lookAtPoint;
    protected Vector3 lazyLookAtPoint;
    protected Vector3 cameraPosition;

    public override void Initialize()
    {
        base.Initialize();
        cameraPosition = transform.position;
        lookAtPoint = bullRack.Spawn.position + LOOK_OFFSET;
        lazyLookAtPoint = lookAtPoint;
        SetCamera(cameraPosition, lookAtPoint);
    }

    public override void UpdateCamera(BullController bull)
    {
        TournamentSession s = SingletonBehaviour<TournamentManager>.Instance.ActiveSession;
        if (s == null) return;

        // Look-ahead grows from 0 to 0.25 s over the session's first 1.5 s; at 0.75 s the camera
        // aims 0.125 s ahead.
        float predictedTime = MAX_PREDICTION * Mathf.Clamp01(s.GetRealTime() / 1.5f);

        lookAtPoint = bull.GetPredictedPosition(predictedTime) + LOOK_OFFSET;
        if (firstUpdate)
        {
            // On the first update the lagging point jumps straight to the target, so the camera
            // does not sweep over from the spawn.
            lazyLookAtPoint = lookAtPoint;
            firstUpdate = false;
        }
        else
        {
            MoveLazyLookTowards(lookAtPoint);
        }
    }

    protected void MoveLazyLookTowards(Vector3 target)
    {
        float delta = (target - lazyLookAtPoint).magnitude;

        // Speed comes from the curve over the distance normalized between minMoveDistance and
        // maxMoveDistance, times moveSpeedMax. It may then change by at most moveSpeedMaxDelta per
        // call. A gap of 2.5 or more with the curve at 1 asks for 10, but from a previous speed of
        // 0 it gets 3.
        float moveSpeed = moveSpeedCurve.Evaluate(Mathf.Clamp01(Mathf.InverseLerp(minMoveDistance, maxMoveDistance, delta))) * moveSpeedMax;
        moveSpeed = Mathf.Clamp(moveSpeed, previousMoveSpeed - moveSpeedMaxDelta, previousMoveSpeed + moveSpeedMaxDelta);

        // Closes a fraction of the gap each frame; speed 3 at 0.02 s covers 6% of the remaining
        // distance.
        lazyLookAtPoint += (target - lazyLookAtPoint) * Time.deltaTime * moveSpeed;

        previousMoveSpeed = moveSpeed;
    }

    protected override System.Collections.IEnumerator DoCameraRoutine()
    {
        while (true)
        {
            SetCamera(cameraPosition, lazyLookAtPoint);
            SetFieldOfView(lazyLookAtPoint, DEFAULT_OBJ_HEIGHT);
            yield return null;
        }
    }

    /// <summary>
    /// Noise is added after the base position, and LookAt runs last, so the aim stays on lookAt
    /// despite the offset.
    /// </summary>
    protected override void SetCamera(Vector3 position, Vector3 lookAt, bool includeNoise = true)
    {
        transform.position = position;

        if (includeNoise)
        {
            if (shakeMagnitude > 0)
            {
                transform.position += CameraShake();
            }

            transform.position += CameraManPerlin(Time.time) * 0.3f;
            transform.position += CameraManPerlin(Time.time * 0.5f) * 0.1f;
        }

        transform.LookAt(lookAt);
    }

    public void ShakeCamera(float fallOffTime)
    {
        // Any running shake is stopped first, so a new shake restarts instead of stacking; the
        // completion callback sets the strength to zero.
        SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StopTween(shakeTweenID);

        shakeTweenID = SingletonBehaviour<IxroNix.TweenTGManager>.Instance.StartTween(fallOffTime, delegate (float t)
        {
            shakeMagnitude = IxroNix.EasingUtility.Interpolate(0, 1, shakeFallOff.Evaluate(t));
        }, delegate ()
        {
            shakeMagnitude = 0.0f;
        });
    }

    private Vector3 CameraManPerlin(float t)
    {
        // One noise sample drives all three axes before the caller's scale: x sways roughly
        // between -0.5 and 0.5, y lifts 0 to 0.2 and z 0 to 0.1.
        float noise = Mathf.PerlinNoise(t, t);

        perlinOffset.x = noise - 0.5f;
        perlinOffset.y = noise * 0.2f;
        perlinOffset.z = noise * 0.1f;

        return perlinOffset;
    }

    private Vector3 CameraShake()
    {
        shakeOffsetPosition = Vector3.zero;

        // Perlin noise is rescaled to about -1..1 and sampled at five times game time. The x axis
        // reuses MAX_PREDICTION (0.25) as its amplitude and y uses 0.4, and both are scaled by
        // shakeMagnitude.
        shakeOffsetPosition.x += MAX_PREDICTION * (Mathf.PerlinNoise(Time.time * 5f, 0f) * 2 - 1);
        shakeOffsetPosition.y += 0.4f * (Mathf.PerlinNoise(0, Time.time * 5) * 2 - 1);

        shakeOffset = shakeOffsetPosition * shakeMagnitude;

        return shakeOffset;
    }

    protected override void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // The gizmo radius also reuses MAX_PREDICTION (0.25).
        Gizmos.DrawSphere(lazyLookAtPoint, MAX_PREDICTION);
        Gizmos.DrawLine(lookAtPoint, lazyLookAtPoint);

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(lookAtPoint, MAX_PREDICTION);
    }
}
