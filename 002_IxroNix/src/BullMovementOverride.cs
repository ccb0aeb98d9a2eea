/*
 * Takes steering away from the player when the bull has a MoveTo destination or has left the inner
 * bounds, and steers it toward that point. Check updates the state and WantsControl each frame and
 * should run before Update. Update turns the bull's position and heading into forward and turn
 * values and passes them to a callback. The out-of-bounds state comes from events of a
 * BullBoundsController that Init adds to the bull.
 */
using System;
using UnityEngine;
using IxroNix;

public class BullMovementOverride
{
    private const float THRESHOLD = 2f;
    private const float MIN_TURN = 0.05f;
    public const float MAX_FORWARD = 0.35f;

    private BullBoundsController boundsBehaviour; // Used for out off bounds results
    private bool wantsControl;
    private Transform transform;
    private bool isOutOfBounds;
    private bool gotDestination;

    private Collider bullBounds;
    private Vector3 movementTarget;
    private Vector3 destination;
    private Vector3 closestBounds;

    public bool WantsControl
    {
        get
        {
            return wantsControl;
        }
    }

    public void Init(Transform transform, BoxCollider innerBounds)
    {
        bullBounds = innerBounds;
        this.transform = transform;
        boundsBehaviour = this.transform.gameObject.AddComponent<BullBoundsController>();
        // Only these two events change isOutOfBounds.
        boundsBehaviour.onExitedBullbounds += delegate (Collider other)
        {
            isOutOfBounds = true;
        };
        boundsBehaviour.onEnteredBullbounds += delegate (Collider other)
        {
            isOutOfBounds = false;
        };
    }

    /// <summary>
    /// A destination takes priority over the bounds and is dropped once the bull is within 2 units,
    /// tested on squared distance against 4. closestBounds is refreshed only while no destination
    /// is set.
    /// </summary>
    public void Check()
    {
        // Destination
        if (gotDestination)
        {
            // Check if we arrived at destination
            if ((destination - transform.position).sqrMagnitude < THRESHOLD * THRESHOLD)
            {
                gotDestination = false;
            }
        }
        // Bounds
        else if (isOutOfBounds)
        {
            // Movement target should be in the closest bounds
            closestBounds = bullBounds.bounds.ClosestPoint(transform.position);
        }

        if (isOutOfBounds || gotDestination)
        {
            wantsControl = true;
            return;
        }

        wantsControl = false;
    }

    // X = Forward, Y = Turn
    // Override shouldn't ever simulate kick movement (maybe later we could minigame it)
    public void Update(Action<float, float> action)
    {
        bool isDestination = false;

        if (gotDestination)
        {
            movementTarget = destination;
            isDestination = true;
        }
        else if (isOutOfBounds)
        {
            movementTarget = closestBounds;
        }

        // Vector from the bull towards the movement target
        Vector3 to = movementTarget - transform.position;

        Debug.DrawLine(transform.position, movementTarget, Color.green);

        float dotForward = Vector3.Dot(to.normalized, transform.forward);

        float dotRight = Vector3.Dot((Quaternion.AngleAxis(90f, Vector3.up) * to).normalized, transform.forward);
        float dotLeft = Vector3.Dot((Quaternion.AngleAxis(-90f, Vector3.up) * to).normalized, transform.forward);

        float turn = 0f;

        // Facing the target gives dotForward 1 and turn 0, while facing directly away gives a turn
        // of magnitude 1. A +90 degree rotation sends a target on the right to behind the bull, so
        // dotRight is lower and the turn is positive, meaning turn right.
        turn = (1f - MathTG.Remap(dotForward, -1, 1, 0 , 1)) * ((dotRight < dotLeft) ? 1f : -1f);

        if (isDestination)
        {
            // Randomize to make bull walk a little crazy
            turn += MathTG.Remap(Mathf.PerlinNoise(Time.time, Time.time), 0f, 1f, -1f, 1f) * 0.75f;
        }

        // Forward speed shrinks as the turn grows: turn 0 gives 0.35 and turn 0.5 gives 0.175.
        action.Invoke((1f-Mathf.Abs(turn)) * MAX_FORWARD, turn);
    }

    public void MoveTo(Vector3 destination)
    {
        this.destination = destination;
        gotDestination = true;
    }

    public void DrawGizmos()
    {
        if (WantsControl)
        {
            Gizmos.color = Color.cyan;
            // The larger sphere matches the 2-unit arrival distance.
            GizmosTG.DrawTransparentSphere(movementTarget, gotDestination ? 2f : 0.25f);
        }
    }
}
