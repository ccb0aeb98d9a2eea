/*
 * Moves the bull's transform using a hand-built tree of per-animation motion deltas and keeps the
 * animated root bone from adding its own horizontal travel. Init builds the navigation tree and
 * sorts it; that tree blends on forward first, then on kick, then on turn. InitJumpOut wraps the
 * navigation tree in a second tree that blends toward a jump-out delta. Each frame one Update
 * method evaluates a tree with the caller's BlendSettings, turns and moves the transform through
 * UpdateMotion, and then pins the root bone through UpdateRootbone. The last speed and turn rate
 * that UpdateMotion keeps feed GetPredictedPosition and its gizmo path.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using IxroNix;

public class BullMovement
{
    private const float AXIS_OFFSET_SMOOTHTIME = 0.1f;
    /// <summary>
    /// The gizmo path samples predicted motion every 0.1 s, up to but not including 2 s ahead.
    /// </summary>
    private const float PREDICTION_STEP = 0.1f;
    private const float PREDICTION_TOTAL = 2f;

    private Transform transform;
    private Transform rootBone;
    private BlendSettings blendSettings;
    private BullAnimationsSettings bas;

    /// <summary>
    /// Root bone local position from the previous UpdateRootbone call.
    /// </summary>
    private Vector3 rootBoneLastPos;

    private BlendtreeProxy root;
    private BlendtreeProxy transitionRoot;

    /// <summary>
    /// Last evaluated speed, stored as a vector along local forward, and the last turn rate;
    /// GetPredictedPosition extrapolates from both.
    /// </summary>
    private Vector3 lastPositionDelta;
    private float lastRotationDelta;

    /// <summary>
    /// The smoothed axis offset and the velocity that SmoothDamp carries between calls; both must
    /// persist across frames for the damping to work.
    /// </summary>
    private float currentAxisOffset;
    private float currentAxisOffsetVelocity;

    private Vector3 gizmoRootPosition;
    private Vector3 gizmoRootPivotPosition;

    /// <summary>
    /// Must run before InitJumpOut or any Update method, since those read root and bas.
    /// </summary>
    public void Init(Transform transform, Transform rootBone, BullAnimationsSettings bas)
    {
        this.transform = transform;
        this.rootBone = rootBone;
        this.bas = bas;

        rootBoneLastPos = rootBone.localPosition;

        #region Navigation
        // Navigation
        root = new BlendtreeProxy(
           BlendSettings.Parameters.FORWARD,
           0
       );

        // Each turn tree places the left, straight and right deltas at turn -1, 0 and 1; for turn
        // 0.5, Evaluate lerps RunForward and RunRight halfway.
        BlendtreeProxy Turn = new BlendtreeProxy(
            BlendSettings.Parameters.TURN,
            0
        );
        Turn.animations.Add(
            new AnimationSettings(
                -1,
                bas.RunLeft
            )
        );
        Turn.animations.Add(
            new AnimationSettings(
                0,
                bas.RunForward
            )
        );
        Turn.animations.Add(
            new AnimationSettings(
                1,
                bas.RunRight
            )
        );

        // On RunKick's kick axis the plain Turn tree sits at 0 and this kick variant at 1, so kick
        // 0.25 gives 75% Turn and 25% KickTurn.
        BlendtreeProxy KickTurn = new BlendtreeProxy(
            BlendSettings.Parameters.TURN,
            1
        );
        KickTurn.animations.Add(
            new AnimationSettings(
                -1,
                bas.RunLeftKick
            )
        );
        KickTurn.animations.Add(
            new AnimationSettings(
                0,
                bas.RunForwardKick
            )
        );
        KickTurn.animations.Add(
            new AnimationSettings(
                1,
                bas.RunRightKick
            )
        );

        // RunKick sits at forward threshold 1 and SpinKick at 0, so forward 0 plays the spin
        // trees, forward 1 plays the run trees, and values between mix them linearly.
        BlendtreeProxy RunKick = new BlendtreeProxy(
            BlendSettings.Parameters.KICK,
            1
        );
        RunKick.animations.Add(Turn);
        RunKick.animations.Add(KickTurn);


        BlendtreeProxy SpinLight = new BlendtreeProxy(
            BlendSettings.Parameters.TURN,
            0
        );
        SpinLight.animations.Add(
            new AnimationSettings(
                -1,
                bas.SpinLightLeft
            )
        );
        SpinLight.animations.Add(
            new AnimationSettings(
                0,
                bas.SpinLightForward
            )
        );
        SpinLight.animations.Add(
            new AnimationSettings(
                1,
                bas.SpinLightRight
            )
        );

        BlendtreeProxy SpinHeavy = new BlendtreeProxy(
            BlendSettings.Parameters.TURN,
            1
        );
        SpinHeavy.animations.Add(
            new AnimationSettings(
                -1,
                bas.SpinHeavyLeft
            )
        );
        SpinHeavy.animations.Add(
            new AnimationSettings(
                0,
                bas.SpinHeavyForward
            )
        );
        SpinHeavy.animations.Add(
            new AnimationSettings(
                1,
                bas.SpinHeavyRight
            )
        );

        BlendtreeProxy SpinKick = new BlendtreeProxy(
            BlendSettings.Parameters.KICK,
            0
        );
        SpinKick.animations.Add(SpinLight);
        SpinKick.animations.Add(SpinHeavy);

        root.animations.Add(RunKick);
        root.animations.Add(SpinKick);

        // Evaluate assumes children in ascending threshold order. RunKick (1) was added before
        // SpinKick (0), so without this sort any forward value at or below 1 would return RunKick
        // alone.
        root.Sort();
        #endregion
    }

    /// <summary>
    /// Puts the navigation tree at exitTrans 0 and the chosen side's jump-out delta at exitTrans 1,
    /// so exitTrans blends from steering into the jump. Requires Init first because it adds root;
    /// the two children are added in ascending order, so no Sort call follows.
    /// </summary>
    public void InitJumpOut(bool isLeft)
    {
        transitionRoot = new BlendtreeProxy(
            BlendSettings.Parameters.EXIT_TRANS,
            0
        );
        transitionRoot.animations.Add(root);
        transitionRoot.animations.Add(
            new AnimationSettings(
                1,
                isLeft ? bas.JumpOutLeft : bas.JumpOutRight
            )
        );
    }

    /// <summary>
    /// Only the magnitude of the blended position delta is used, and it is always applied along the
    /// transform's local forward. The turn rate is in degrees per second around world up at the
    /// transform's own position. With magnitude 3 and turnRate 45 at 0.02 s per frame, the bull
    /// moves 0.06 units and turns 0.9 degrees.
    /// </summary>
    private void UpdateMotion(AnimationDelta animDelta)
    {
        Vector3 linearDelta = Vector3.forward * Vector3.Magnitude(animDelta.positionDelta);
        float angularDelta = animDelta.turnRate;

        transform.RotateAround(transform.position, Vector3.up, angularDelta * Time.deltaTime);
        transform.Translate(linearDelta * Time.deltaTime);

        lastPositionDelta = linearDelta;
        lastRotationDelta = angularDelta;
    }

    /// <summary>
    /// Strips the root bone's animated horizontal travel and yaw so the mesh stays on the
    /// transform, which UpdateMotion moves. Only the animated height and the X and Z rotation
    /// survive.
    /// </summary>
    public void UpdateRootbone(float axisOffset)
    {
        // Eases toward axisOffset over about 0.1 s, so a jump from 0 to 0.5 reaches the bone
        // gradually instead of snapping.
        currentAxisOffset = Mathf.SmoothDamp(currentAxisOffset, axisOffset, ref currentAxisOffsetVelocity, AXIS_OFFSET_SMOOTHTIME);

        Vector3 rootDelta = rootBone.localPosition - rootBoneLastPos;
        rootBoneLastPos = rootBone.localPosition;

        // Keep only the Y position
        rootBone.localPosition = Vector3.Scale(Vector3.up, rootBone.localPosition);

        // Shifts the bone back along its parent's Z by the smoothed offset; an offset of 0.5
        // leaves the bone at (0, y, -0.5).
        rootBone.localPosition += Vector3.forward * -currentAxisOffset;

        // Zero out y axis rotation
        Quaternion targetRot = rootBone.localRotation;
        // Rebuilding from Euler angles keeps the X and Z rotation and drops the Y rotation.
        targetRot = Quaternion.Euler(targetRot.eulerAngles.x, 0f, targetRot.eulerAngles.z);
        rootBone.localRotation = targetRot;

        gizmoRootPosition = transform.position;
        // The pivot gizmo is the bone's world position flattened to height 0, drawn against the
        // transform's position.
        gizmoRootPivotPosition = Vector3.Scale(rootBone.position, (Vector3.one - Vector3.up));
    }

    /// <summary>
    /// Idle applies no evaluated motion, so the transform stays put and the last speed and turn
    /// rate remain for prediction.
    /// </summary>
    public void UpdateIdle(BlendSettings bs)
    {
        // Update bone position
        UpdateRootbone(bs.axisOffset);
    }

    /// <summary>
    /// InitJumpOut must have run first, because transitionRoot is null until then.
    /// </summary>
    public void UpdateJumpOut(BlendSettings bs)
    {
        blendSettings = bs;
        AnimationDelta animDelta = transitionRoot.Evaluate(blendSettings);
        UpdateMotion(animDelta);

        // Update bone position
        UpdateRootbone(bs.axisOffset);
    }

    public void UpdateNavigation(BlendSettings bs)
    {
        blendSettings = bs;
        AnimationDelta animDelta = root.Evaluate(blendSettings);
        UpdateMotion(animDelta);

        // Update bone position
        UpdateRootbone(bs.axisOffset);
    }

    /// <summary>
    /// Scales both speed and turn rate before moving, so a modifier of 0.5 halves the distance and
    /// angle covered this frame; the bone handling is unchanged.
    /// </summary>
    public void UpdateNavigation(BlendSettings bs, float modifier)
    {
        blendSettings = bs;
        AnimationDelta animDelta = root.Evaluate(blendSettings);
        animDelta.positionDelta *= modifier;
        animDelta.turnRate *= modifier;

        UpdateMotion(animDelta);

        // Update bone position
        UpdateRootbone(bs.axisOffset);
    }

    /// <summary>
    /// Rotates the current heading by the last turn rate times seconds, then moves speed times
    /// seconds in one straight step along that rotated heading. For example, speed 2 and a turn
    /// rate of 90 degrees per second give, at 1 s, a point 2 units away in the direction 90 degrees
    /// to the bull's right.
    /// </summary>
    public Vector3 GetPredictedPosition(float seconds)
    {
        return transform.position + 
            transform.rotation * (Quaternion.AngleAxis(lastRotationDelta * seconds, Vector3.up)) * 
            ((Vector3.forward * Vector3.Magnitude(lastPositionDelta)) * seconds);
    }

    public void DrawGizmos()
    {
        Gizmos.color = Color.red;
        GizmosTG.DrawTransparentSphere(gizmoRootPosition, 0.2f);
        Gizmos.DrawLine(gizmoRootPosition, gizmoRootPosition + Vector3.up);

        Gizmos.color = Color.green;
        GizmosTG.DrawTransparentSphere(gizmoRootPivotPosition, 0.2f);
        Gizmos.DrawLine(gizmoRootPivotPosition, gizmoRootPivotPosition + Vector3.up);

        Color lerpedColor = new Color(0f, 1f, 0f, 0f);

        // Draws spheres that fade from solid to transparent green, each joined to the sample 0.1 s
        // earlier. The first segment starts at the current position because t - PREDICTION_STEP is
        // 0 there.
        for (float t = PREDICTION_STEP; t < PREDICTION_TOTAL; t += PREDICTION_STEP)
        {
            Gizmos.color = Color.Lerp(Color.green, lerpedColor, t / PREDICTION_TOTAL);
            GizmosTG.DrawTransparentSphere(GetPredictedPosition(t), 0.1f);
            Gizmos.DrawLine(GetPredictedPosition(t - PREDICTION_STEP), GetPredictedPosition(t));
        }

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(gizmoRootPivotPosition, gizmoRootPosition);
    }

    /// <summary>
    /// Blend inputs that the caller fills each frame. Parameters names the field a tree reads; NONE
    /// and EXIT_PROGRESS both read as 0 in GetParameterValue.
    /// </summary>
    public struct BlendSettings
    {
        public enum Parameters
        {
            NONE,
            FORWARD,
            TURN,
            KICK,
            EXIT_TRANS,
            EXIT_PROGRESS
        }
        public float forward;
        public float turn;
        public float kick;
        public float exitProgress;
        public float exitTrans;

        /// <summary>
        /// Not a blend axis; UpdateRootbone smooths it into the bone offset.
        /// </summary>
        public float axisOffset;
    }

    [Serializable]
    public struct AnimationDelta
    {
        public float turnRate;
        public Vector3 positionDelta;

        public AnimationDelta(float turnRate, Vector3 positionDelta)
        {
            this.turnRate = turnRate;
            this.positionDelta = positionDelta;
        }

        /// <summary>
        /// Mathf.Lerp and Vector3.Lerp clamp t to 0..1, so an out-of-range t returns an end value.
        /// </summary>
        public static AnimationDelta Lerp(AnimationDelta a, AnimationDelta b, float t)
        {
            return new AnimationDelta(
                Mathf.Lerp(
                        a.turnRate,
                        b.turnRate,
                        t
                    ),
                Vector3.Lerp(
                        a.positionDelta,
                        b.positionDelta,
                        t
                    )
            );
        }
    }

    /// <summary>
    /// threshold is the node's position on its parent tree's parameter axis.
    /// </summary>
    abstract private class Evaluateable
    {
        public float threshold;

        public abstract AnimationDelta Evaluate(BlendSettings bs);
        public abstract void Sort();
    }

    // Actual animation
    private class AnimationSettings : Evaluateable
    {
        /// <summary>
        /// Leaf delta, returned unchanged whatever the blend settings.
        /// </summary>
        private AnimationDelta delta;

        public AnimationSettings(float threshold, float turnRate, Vector3 positionDelta)
        {
            this.threshold = threshold;
            delta = new AnimationDelta(turnRate, positionDelta);
        }

        public AnimationSettings(float threshold, AnimationDelta delta)
        {
            this.threshold = threshold;
            this.delta = delta;
        }

        public override AnimationDelta Evaluate(BlendSettings bs)
        {
            return delta;
        }

        public override void Sort()
        {
            // Do nothing
        }
    }

    // Nested blend tree
    private class BlendtreeProxy : Evaluateable
    {
        /// <summary>
        /// The BlendSettings field that chooses a position between the child thresholds.
        /// </summary>
        public BlendSettings.Parameters parameter;
        public List<Evaluateable> animations = new List<Evaluateable>(3);

        public BlendtreeProxy(BlendSettings.Parameters parameter, float threshold)
        {
            this.parameter = parameter;
            this.threshold = threshold;
        }

        /// <summary>
        /// An empty tree yields a zero delta, and a single child is returned regardless of the
        /// parameter. Values at or below the first threshold clamp to the first child and values
        /// above the last clamp to the last; anything else lerps the bracketing pair. This relies
        /// on Sort having ordered the children ascending. With thresholds -1, 0 and 1 and parameter
        /// 0.5, the loop picks i = 1 and t = (0.5 - 0) / (1 - 0) = 0.5.
        /// </summary>
        public override AnimationDelta Evaluate(BlendSettings bs)
        {
            if (animations.Count <= 0)
            {
                return new AnimationDelta();
            }

            if (animations.Count == 1)
            {
                return animations[0].Evaluate(bs);
            }

            float parameterValue = GetParameterValue(bs);

            if (parameterValue <= animations[0].threshold)
            {
                return animations[0].Evaluate(bs);
            }

            for (int i = 0; i < animations.Count - 1; i++)
            {
                float min = animations[i].threshold;
                float max = animations[i + 1].threshold;

                if (parameterValue >= min && parameterValue <= max)
                {
                    float numerator = parameterValue - min;
                    float denominator = max - min;

                    float t = numerator / denominator;

                    return AnimationDelta.Lerp(animations[i].Evaluate(bs), animations[i + 1].Evaluate(bs), t);
                }
            }

            return animations[animations.Count - 1].Evaluate(bs);
        }

        /// <summary>
        /// Unlisted values fall through to the NONE case, so such a tree evaluates as if its
        /// parameter were 0.
        /// </summary>
        private float GetParameterValue(BlendSettings bs)
        {
            switch (parameter)
            {
                case BlendSettings.Parameters.FORWARD:
                    return bs.forward;
                case BlendSettings.Parameters.TURN:
                    return bs.turn;
                case BlendSettings.Parameters.KICK:
                    return bs.kick;

                case BlendSettings.Parameters.EXIT_TRANS:
                    return bs.exitTrans;

                default:
                case BlendSettings.Parameters.NONE:
                    return 0f;
            }
        }

        /// <summary>
        /// Orders the children ascending by threshold, then recurses so every nested tree is
        /// ordered too; leaves ignore the call.
        /// </summary>
        public override void Sort()
        {
            animations.Sort((a, b) =>
            {
                return a.threshold.CompareTo(b.threshold);
            });

            for (int i = 0; i < animations.Count; i++)
            {
                animations[i].Sort();
            }
        }
    }

}
