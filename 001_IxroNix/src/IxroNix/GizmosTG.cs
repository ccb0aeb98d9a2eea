/*
 * Static helpers that draw editor gizmos for RectTransform outlines, line graphs inside a rect,
 * translucent spheres and direction arrows. They draw with the current Gizmos.color and change
 * only its alpha for fainter parts. DrawGraphBounds and DrawTransparentSphere restore the color
 * afterwards. DrawDirectionWOpposite instead sets the alpha to 1.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IxroNix
{
    public static class GizmosTG
    {
        /// <summary>
        /// A single four-element buffer reused by every call to GetWorldCorners, which fills it in
        /// the order bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        static Vector3[] cachedCorners = new Vector3[4];
        /// <summary>
        /// Draws the provided UI RectTransforms onscreen rect
        /// </summary>
        public static void DrawRect(RectTransform rt)
        {
            rt.GetWorldCorners(cachedCorners);
            for (int i = 0; i < 4; i++)
            {
                // Index 3 wraps to 0 so the last edge closes the rectangle.
                Gizmos.DrawLine(cachedCorners[i], cachedCorners[(i + 1) > 3 ? 0 : i + 1]);
            }
        }

        /// <summary>
        /// Draws a cross across the provided RectTransforms on screen rect.
        /// </summary>
        public static void DrawGraphBounds(RectTransform rt)
        {
            Color c = Gizmos.color;
            Color bc = c;
            // The guide lines are drawn at 35% of the current alpha.
            bc.a = bc.a * 0.35f;
            Gizmos.color = bc;

            rt.GetWorldCorners(cachedCorners);

            // With Unity's corner order, this draws the top edge, then the bottom edge, then a
            // line from the middle of the left edge to the middle of the right edge.
            Gizmos.DrawLine(cachedCorners[1], cachedCorners[2]);
            Gizmos.DrawLine(cachedCorners[3], cachedCorners[0]);
            Gizmos.DrawLine((cachedCorners[1] + cachedCorners[0]) * 0.5f, (cachedCorners[2] + cachedCorners[3]) * 0.5f);

            Gizmos.color = c;
        }

        /// <summary>
        /// Draws a graph 
        /// </summary>
        public static void DrawGraph(RectTransform rt, List<Vector2> points, Vector2 range, float scrollOffset)
        {
            if (points == null || rt == null) return;
            if (points.Count == 0) return;

            // X is used unscaled, and y is scaled so that range.y + 1 fills the rect height: with
            // a height of 100 and range.y of 4 the scale is 20, so y = 4 is drawn at 80.
            Vector2 scale = new Vector2(1.0f, rt.rect.height/(range.y+1.0f));
            Vector2 offset = Vector2.left * scrollOffset;
            // Points are placed relative to the rect's position and shifted left by scrollOffset.
            offset += (Vector2)rt.position;
            
            Vector2 prev = Vector2.Scale(points[0], scale) + offset;
            // N points give N - 1 segments, so a single point draws nothing.
            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector2 cur = Vector2.Scale(points[i + 1], scale) + offset;

                Gizmos.DrawLine(prev, cur);

                prev = cur;
            }
        }
        
        /// <summary>
        /// Draws a sphere with a wireframe around 
        /// </summary>
        public static void DrawTransparentSphere(Vector3 position, float radius)
        {
            Color gColor = Gizmos.color;
            Gizmos.DrawWireSphere(position, radius);
            Color tColor = gColor;
            // A fill at a quarter of the alpha is drawn over the wireframe, which uses the full
            // alpha.
            tColor.a *= 0.25f;
            Gizmos.color = tColor;
            Gizmos.DrawSphere(position, radius);
            Gizmos.color = gColor;
        }

        public static void DrawDirection(Vector3 position, Vector3 direction)
        {
            Gizmos.DrawLine(position, position+direction);
            // A small sphere marks the tip of the direction.
            Gizmos.DrawSphere(position + direction, 0.05f);
        }
        public static void DrawDirectionWOpposite(Vector3 position, Vector3 direction)
        {
            DrawDirection(position, direction);
            // The opposite direction is drawn at 0.25 alpha. Afterwards the alpha is set to 1, not
            // back to its value before the call.
            Gizmos.color = ColorTG.SetAlpha(Gizmos.color, 0.25f);
            DrawDirection(position, direction*-1f);
            Gizmos.color = ColorTG.SetAlpha(Gizmos.color, 1f);
        }
    }
}
