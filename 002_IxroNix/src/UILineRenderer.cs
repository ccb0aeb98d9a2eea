/*
 * Draws a polyline as a UI mesh of one triangle strip, with two vertices per point offset
 * perpendicular to the line direction by half the thickness. Points come from the serialized list
 * or from SetPoint, and point 1 can follow another RectTransform every frame. The thickness and
 * point setters mark the vertices dirty so the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UILineRenderer : MaskableGraphic {
    [SerializeField]
    protected RectTransform followObject;
    [SerializeField]
    protected List<Vector2> points = new List<Vector2>();
    [SerializeField]
    protected float thickness = 50f;
    /// <summary>
    /// Scales the thickness only at the first point; thicknessModifierEnd does the same only at the
    /// last point.
    /// </summary>
    [SerializeField]
    protected float thicknessModifierStart = 1f;
    [SerializeField]
    protected float thicknessModifierEnd = 1f;
    [SerializeField]
    protected Texture lineTexture;

    private RectTransform selfRect;

    public float Thickness {
        get { return thickness; }
        set {
            thickness = value;
            SetVerticesDirty();
        }
    }

    public float ThicknessModifierStart {
        get { return thicknessModifierStart; }
        set {
            thicknessModifierStart = value;
            SetVerticesDirty();
        }
    }

    public float ThicknessModifierEnd {
        get { return thicknessModifierEnd; }
        set {
            thicknessModifierEnd = value;
            SetVerticesDirty();
        }
    }

    public override Texture mainTexture {
        get {
            if (lineTexture == null) {
                if (material != null && material.mainTexture != null) {
                    return material.mainTexture;
                }
                return s_WhiteTexture;
            }
            return lineTexture;
        }
    }
    public Texture LineTexture {
        get { return lineTexture; }
        set {
            if (lineTexture == value) {
                return;
            }
            lineTexture = value;
            SetVerticesDirty();
            // A texture change also marks the material dirty, so the canvas renderer picks up the
            // new texture.
            SetMaterialDirty();
        }
    }

    protected override void Start () {
        base.Start();
        selfRect = transform as RectTransform;
    }

    public void ClearPoints () {
        points.Clear();
    }

    /// <summary>
    /// Grows the list with zero vectors up to the index; for example, SetPoint(2, p) on an empty
    /// list gives [(0,0), (0,0), p].
    /// </summary>
    public void SetPoint (int index, Vector2 pos) {
        while (points.Count <= index) {
            points.Add(new Vector2());
        }
        points[index] = pos;
        SetVerticesDirty();
    }

    public void Update () {
        if (followObject != null) {
            // Overwrites point 1 every frame and creates it, along with point 0, if the list is
            // shorter.
            SetPoint(1, followObject.anchoredPosition);
        }
    }

    protected override void OnPopulateMesh (VertexHelper vh) {
        vh.Clear();
        if (points.Count < 2 || Mathf.Approximately(thickness, 0)) {
            return;
        }

        var vertices = new List<UIVertex>();
        for (int i = 0; i < points.Count; i++) {
            var point = points[i];
            // The direction at a point is towards the next point, or from the previous one for the
            // last point. Identical neighbouring points normalise to zero, so Atan2 then gives an
            // angle of 0.
            var forward = Vector2.right;
            if (i < points.Count - 1) {
                forward = (points[i + 1] - point).normalized;
            } else if (i > 0) {
                forward = (point - points[i - 1]).normalized;
            }
            var angle = Mathf.Atan2(forward.y, forward.x) * 180f / Mathf.PI;

            var currThickness = thickness;
            if (i == 0) {
                currThickness = thickness * thicknessModifierStart;
            } else if (i == points.Count - 1) {
                currThickness = thickness * thicknessModifierEnd;
            }

            // Rotating a vertical offset by the direction angle makes it perpendicular to the
            // line: for a segment pointing up (90°) with thickness 50, the top offset (0,25)
            // becomes (-25,0).
            var top = point + new Vector2(0, currThickness * 0.5f);
            var bot = point + new Vector2(0, -currThickness * 0.5f);
            top = RotatePointAroundPivot(top, point, new Vector3(0, 0, angle));
            bot = RotatePointAroundPivot(bot, point, new Vector3(0, 0, angle));
            // u equals the point index, so it rises by 1 per point along the line; v is 1 on the
            // top edge and 0 on the bottom edge.
            var v1 = CreateVertex(top, new Vector2(i, 1));
            var v2 = CreateVertex(bot, new Vector2(i, 0));
            vertices.Add(v1);
            vertices.Add(v2);
        }

        // The vertices alternate top and bottom per point, so n vertices form n - 2 triangles. Odd
        // triangles swap their last two indices to keep the same winding; with two points the
        // triangles are (0,1,2) and (1,3,2).
        var triangleCount = (vertices.Count - 2);
        var indices = new List<int>(triangleCount * 3);

        for (int i = 0; i < triangleCount; i++) {
            if (i % 2 == 0) {
                indices.Add(i);
                indices.Add(i + 1);
                indices.Add(i + 2);
            } else {
                indices.Add(i);
                indices.Add(i + 2);
                indices.Add(i + 1);
            }
        }

        vh.AddUIVertexStream(vertices, indices);
    }

    protected UIVertex CreateVertex (Vector3 pos, Vector2 uv) {
        var vert = UIVertex.simpleVert;
        vert.position = pos;
        vert.uv0 = uv;
        vert.color = color;
        return vert;
    }

    protected Vector3 RotatePointAroundPivot (Vector3 point, Vector3 pivot, Vector3 angles) {
        var dir = point - pivot;              // get point direction relative to pivot
        dir = Quaternion.Euler(angles) * dir; // rotate it
        point = dir + pivot;                  // calculate rotated point
        return point;                         // return it
    }
}
