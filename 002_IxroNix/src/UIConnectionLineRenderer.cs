using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIConnectionLineRenderer : UILineRenderer {
    [SerializeField]
    protected float straightLength = 100;

    private Coroutine rebuildCoroutine;

    /// <summary>
    /// Points are rebuilt in a coroutine; with async set, one segment is added per frame so the
    /// line grows visibly.
    /// </summary>
    public void SetConnectionPoints(List<Vector2> positions, bool async = false) {
        if (rebuildCoroutine != null) {
            StopCoroutine(rebuildCoroutine);
        }
        rebuildCoroutine = StartCoroutine(SetConnectionPointsCoroutine(positions, async));
    }

    private IEnumerator SetConnectionPointsCoroutine(List<Vector2> positions, bool async) {
        // Clearing first means a call replaces, rather than appends to, the current line.
        points.Clear();
        for (int i = 1; i < positions.Count; i++) {
            var pointA = positions[i - 1];
            var pointB = positions[i];

            // Fix the coordinates, so that the line always connects from left to right
            if (pointB.x < pointA.x) {
                pointA = positions[i];
                pointB = positions[i - 1];
            }

            var xDiff = pointB.x - pointA.x;
            // If the points are very close, add just add them and don't create the 'curve'
            if (xDiff < straightLength * 2) {
                points.Add(pointA);
                points.Add(pointB);
            } else {
                // Add the points to build the connection 'cycle'
                points.Add(pointA);
                // Horizontal stubs of straightLength leave each point before the diagonal; e.g.
                // A(0,0) to B(500,100) with length 100 adds (100,0) and (400,100).
                points.Add(new Vector2(pointA.x + straightLength, pointA.y));
                points.Add(new Vector2(pointB.x - straightLength, pointB.y));
                points.Add(pointB);
            }
            if (async) {
                SetVerticesDirty();
                yield return null;
            }
        }
        // Final dirty covers the non-async path and empty or single-point input.
        SetVerticesDirty();
    }
}
