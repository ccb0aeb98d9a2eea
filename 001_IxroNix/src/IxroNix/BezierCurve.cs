/*
 * Evaluates a Bezier curve whose control points sit in one list, with the start first and the end
 * last. GetPoint holds t at the end points, then chooses by point count between plain
 * interpolation and a nested Lerp routine. DebugDraw samples GetPoint to draw the curve beside its
 * control polygon.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IxroNix
{
    public class BezierCurve
    {
        /// <summary>
        /// Order matters: index 0 is the start and the last index is the end. GetPoint handles 1 to
        /// 5 points.
        /// </summary>
        public List<Vector3> points;

        public BezierCurve (Vector3 start, Vector3 a, Vector3 end)
        {
            points = new List<Vector3>();
            points.Add(start);
            points.Add(a);
            points.Add(end);
        }

        public BezierCurve (Vector3 start, Vector3 a, Vector3 b, Vector3 end)
        {
            points = new List<Vector3>();
            points.Add(start);
            points.Add(a);
            points.Add(b);
            points.Add(end);
        }

        public BezierCurve (Vector3 start, Vector3 a, Vector3 b, Vector3 c, Vector3 end)
        {
            points = new List<Vector3>();
            points.Add(start);
            points.Add(a);
            points.Add(b);
            points.Add(c);
            points.Add(end);
        }

        /// <summary>
        /// The list is stored by reference, so later changes the caller makes to it also change
        /// this curve.
        /// </summary>
        public BezierCurve (List<Vector3> p)
        {
            points = p;
        }

        /// <summary>
        /// Only indexes 0 to 2 are overwritten, so the list needs at least three points.
        /// </summary>
        public void UpdateCurve (Vector3 start, Vector3 a, Vector3 end)
        {
            points[0] = start;
            points[1] = a;
            points[2] = end;
        }

        public Vector3 GetPoint(float t)
        {
            if (points ==  null || points.Count < 1)
            {
                return Vector3.zero;
            }

            if (points.Count == 1)
            {
                return points[0];
            }

            // A t within float tolerance of 0 or 1, or outside that range, returns the exact end
            // point; for example, t = -0.2 gives points[0].
            if (t < 0 || Mathf.Approximately(t, 0))
            {
                return points[0];
            }
            if (t > 1 || Mathf.Approximately(t, 1))
            {
                return points[points.Count-1];
            }

            t = Mathf.Clamp01 (t);

            if (points.Count == 2)
            {
                return Vector3.Lerp (points[0], points[1], t);
            }
            else if (points.Count == 3)
            {
                return TriBezier (t);
            }
            else if (points.Count == 4)
            {
                return QuadroBezier (t);
            }
            else if (points.Count == 5)
            {
                return PentaBezier (t);
            }

            // Only reached with six or more points, which no routine here evaluates.
            return Vector3.zero;
        }

        public Vector3 GetStart ()
        {
            return points[0];
        }

        public Vector3 GetEnd ()
        {
            return points[points.Count-1];
        }

        public void DebugDraw(float time)
        {
            // The red pass draws the control polygon by joining each pair of consecutive points.
            Vector3 p = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                Debug.DrawLine(p, points[i], Color.red, time);
                p = points[i];
            }

            p = points[0];
            // The green pass takes 30 samples at t = i/30 (i = 15 gives 0.5) and joins them,
            // starting from points[0].
            int seg = 30;
            for (int i = 1; i <= seg; i++)
            {
                float t = 1.0f / (float)seg * (float)i;
                Debug.DrawLine(p, GetPoint(t), Color.green, time);
                p = GetPoint(t);
            }

        }
        /// <summary>
        /// Quadratic curve from two interpolations. For points (0,0,0), (1,2,0), (2,0,0) at t =
        /// 0.5, the inner Lerps give (0.5,1,0) and (1.5,1,0), and their midpoint is (1,1,0).
        /// </summary>
        private Vector3 TriBezier (float t)
        {
            return Vector3.Lerp (
                Vector3.Lerp (points[0], points[1], t),
                Vector3.Lerp (points[1], points[2], t),
                t);
        }

        /// <summary>
        /// Cubic curve: quadratic steps over points 0-2 and 1-3, joined by a final Lerp.
        /// </summary>
        private Vector3 QuadroBezier (float t)
        {
            return Vector3.Lerp (
                Vector3.Lerp (
                    Vector3.Lerp (points[0], points[1], t),
                    Vector3.Lerp (points[1], points[2], t),
                    t),
                Vector3.Lerp (
                    Vector3.Lerp (points[1], points[2], t),
                    Vector3.Lerp (points[2], points[3], t),
                    t),
                t);
        }

        /// <summary>
        /// Quartic curve: cubic steps over points 0-3 and 1-4, joined by a final Lerp.
        /// </summary>
        private Vector3 PentaBezier (float t)
        {
            return Vector3.Lerp (
                Vector3.Lerp (
                    Vector3.Lerp (
                        Vector3.Lerp (points[0], points[1], t),
                        Vector3.Lerp (points[1], points[2], t),
                        t),
                    Vector3.Lerp (
                        Vector3.Lerp (points[1], points[2], t),
                        Vector3.Lerp (points[2], points[3], t),
                        t),
                    t),
                Vector3.Lerp (
                    Vector3.Lerp (
                        Vector3.Lerp (points[1], points[2], t),
                        Vector3.Lerp (points[2], points[3], t),
                        t
                    ),
                    Vector3.Lerp (
                        Vector3.Lerp (points[2], points[3], t),
                        Vector3.Lerp (points[3], points[4], t),
                        t
                    ),
                    t
                ),
                t);
        }
    }
}
