/*
 * Lays decorative ground pieces along the edges of this object's 2D colliders, then gives the
 * renderer its own collider copy and removes itself. Texturize gathers every polygon path and
 * edge-collider chain. For each non-vertical edge it picks the piece definition whose line vector
 * tiles the edge in the fewest whole steps. It then places one randomly chosen prefab per step as
 * a static child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GroundTexturizer : MonoBehaviour {

    /// <summary>
    /// One tile shape: line is the offset from one piece to the next, and specs are the
    /// interchangeable prefabs that can fill each step.
    /// </summary>
    [Serializable]
    public struct PieceDefinition {
        public Vector2 line;
        public PiecePlacementSpec[] specs;
    }

    [Serializable]
    public struct PiecePlacementSpec {
        public GameObject prefab;
        public bool centered;
    }

    public PieceDefinition[] pieces;

    public void Texturize() {
        Transform parent = transform;
        // A fixed seed makes the prefab choices repeat identically each time the same colliders
        // are texturized.
        System.Random random = new System.Random(1138); 
        
        var paths = new List<Vector2[]>();
        PolygonCollider2D polygonCollider2D = GetComponent<PolygonCollider2D>();
        // Polygon paths are added to the list first, so an index below pathCount marks a closed
        // path.
        int pathCount = polygonCollider2D ? polygonCollider2D.pathCount : 0;
        for (int i = 0; i < pathCount; i++) paths.Add(polygonCollider2D.GetPath(i));
        foreach (var collider in GetComponents<EdgeCollider2D>()) paths.Add(collider.points);

        foreach (Vector2[] points in paths) {
            int count = points.Length;
            // A polygon's paths are closed loops; an edge collider's chain is open.
            int edgeCount = paths.IndexOf(points) < pathCount ? count : count - 1;
            for (int index = 0; index < edgeCount; index++) {
                Vector2 ptA = points[index];
                // The modulo pairs the last point of a polygon path with the first.
                Vector2 ptB = points[(index + 1) % count];
                Vector2 tmp;
                // Ordering the endpoints left to right keeps diff.x positive, so a definition with
                // a positive line.x gives a positive repetition count.
                if (ptB.x < ptA.x) {
                    tmp = ptA;
                    ptA = ptB;
                    ptB = tmp;
                }
                Vector2 diff = ptB - ptA;
                // A vertical edge cannot be covered by steps that advance in x, so it gets no
                // pieces.
                if (diff.x == 0) continue;

                PieceDefinition? bestMatch = null;
                int bestCount = int.MaxValue;
                foreach (PieceDefinition definition in pieces) {
                    Vector2 line = definition.line;
                    // Example: edge diff (6, 3) with line (2, 1) gives countX 3 and countY 3, so
                    // it fits with 3 repetitions; a line of (3, 1.5) gives 2 and wins as the
                    // smaller count.
                    float countX = (diff.x / line.x);
                    float lineY = line.y;
                    // A flat line can only match an edge whose height changes by at most 0.1.
                    if (lineY == 0) {
                        if (Mathf.Abs(diff.y) > .1f) continue;
                    } else {
                        float countY = (diff.y / lineY);
                        if (Mathf.Abs(countX - countY) > .1f) continue;
                    }
                    int repetitionCount = Mathf.RoundToInt(countX);
                    // The edge must hold a whole number of steps to within 0.1.
                    if (Mathf.Abs(countX - repetitionCount) > .1f) continue;
                    if (repetitionCount < bestCount) {
                        bestCount = repetitionCount;
                        bestMatch = definition;
                    }
                }

                if (!bestMatch.HasValue) continue;

                PieceDefinition match = bestMatch.Value;
                PiecePlacementSpec[] specs = match.specs;
                Vector2 matchLine = match.line;
                for (int repetition = 0; repetition < bestCount; repetition++) {
                    PiecePlacementSpec spec = specs[random.Next(specs.Length)];
                    GameObject piece = spec.prefab;
                    // The z comes from the prefab, so its depth is kept.
                    Vector3 position = Utility.NewVector3(ptA + matchLine * repetition, piece.transform.localPosition.z);
                    // A centered piece is moved by half of one piece.
                    if (spec.centered) position += Utility.NewVector3(matchLine / 2, 0);
                    GameObject instance = (GameObject)Instantiate(piece, position, Quaternion.identity);
                    // With worldPositionStays false, the computed position becomes the local
                    // position under this object, the same space as the collider points.
                    instance.transform.SetParent(parent, false);
                    instance.isStatic = true;
                }
            }
        }

        PolygonColliderRenderer renderer = GetComponentInChildren<PolygonColliderRenderer>();
        if (renderer != null && renderer.collider == polygonCollider2D) {
            // The renderer gets its own disabled copy of the polygon, shifted down one unit, in
            // place of the live collider.
            PolygonCollider2D clone = renderer.gameObject.AddComponent<PolygonCollider2D>();
            int renderPathCount = clone.pathCount = polygonCollider2D.pathCount;
            for (int i = 0; i < renderPathCount; i++) clone.SetPath(i, polygonCollider2D.GetPath(i));
            clone.enabled = false;
            clone.offset = new Vector2(0, -1);
            renderer.collider = clone;
        }

        // Only this component is removed, so Texturize takes effect once and the placed pieces
        // remain.
        DestroyImmediate(this);
    }
}
