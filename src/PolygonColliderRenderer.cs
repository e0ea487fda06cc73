/*
 * Draws a PolygonCollider2D as a mesh on a hidden companion object. Each collider path becomes a
 * centre polygon and, when a border radius is set, an outward offset ring with the centre cut out
 * as a hole. Both have their long edges split and are triangulated, with extra points added to cap
 * triangle area. Vertices are merged on a 1/64 grid, coloured opaque on the centre and transparent
 * on the outer ring so the edge fades, and given UVs from position, tiling and offset. The
 * companion either copies this transform once or follows it every frame.
 */
using Poly2Tri;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class PolygonColliderRenderer : MonoBehaviour, DestroyWhenNoLongerUsed.User
{
    public Material material;
    /// <summary>
    /// 1/32 of a unit, the width of the outward ring; it is doubled for shadows.
    /// </summary>
    public const float borderOffset = (1/32f) / 1f;
    public bool isStatic;
    public bool isShadow;
    public PolygonCollider2D collider;
    public Vector2 offset;
    public Vector2 tiling = new Vector2(1, 1);
    /// <summary>
    /// Upper bound on triangle area in mesh units; 0 turns refinement off.
    /// </summary>
    public double maximumTriangleArea = 600;

    private GameObject rendererGameObject;
    private Material usedMaterial;

    private void Start()
    {
        GameObject go = this.rendererGameObject = new GameObject("PolygonColliderRenderer");
        go.AddComponent<MeshRenderer>();

        MeshFilter meshFilter = go.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = new Mesh();

        Transform sourceTransform = this.transform;
        // The companion has no parent, so a static renderer takes the world pose once as its local
        // pose; otherwise CopyTransform keeps following the source.
        if (this.isStatic)
        {
            Transform rendererTransform = go.transform;
            rendererTransform.localPosition = sourceTransform.position;
            rendererTransform.localRotation = sourceTransform.rotation;
            rendererTransform.localScale = sourceTransform.lossyScale;
        }
        else
        {
            CopyTransform copyTransform = go.AddComponent<CopyTransform>();
            copyTransform.source = sourceTransform;
        }

        // The companion is hidden and not saved with the scene; OnDestroy removes it.
        go.hideFlags = HideFlags.HideAndDontSave;

        this.SetUp();
    }

    public bool IsUsing(GameObject go)
    {
        return this.rendererGameObject == go;
    }

    public void SetUp()
    {
        PolygonCollider2D collider = this.collider;
        if (collider == null)
            collider = this.GetComponent<PolygonCollider2D>();
        if (collider == null)
            return;

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> UVs = new List<Vector2>();
        List<Color32> colors = new List<Color32>();
        List<int> triangles = new List<int>();
        // Keyed by vertex position in 1/64 units and shared across every path, so points in the
        // same cell reuse one index.
        IDictionary<ClipperLib.IntPoint, int> newVertices = new Dictionary<ClipperLib.IntPoint, int>();

        int pathCount = collider.pathCount;
        var offset = collider.offset;

        Color32 fullColor = new Color32(255, 255, 255, 255);
        Color32 shadowColor = fullColor;
        shadowColor.a = 0;

        float radius = (this.isShadow ? 2 : 1) * borderOffset;

        Func<Vector2, PolygonPoint> toPolygonPoint = (v) => new PolygonPoint(v.x, v.y);

        for (int i = 0; i < pathCount; i++)
        {
            var path = collider.GetPath(i);

            // The collider offset is added so that the mesh lines up with the collider.
            for (int j = 0, length = path.Length; j < length; j++)
                path[j] = path[j] + offset;

            Polygon border;
            if (radius != 0)
            {
                var paths = new List<List<ClipperLib.IntPoint>>();
                // Clipper works in integers, so points are scaled by 1024. A radius of 1/32
                // becomes 32 units, or 64 for shadows, and the miter limit of 3 bounds how far
                // sharp corners extend. Only the first result path is used.
                paths.Add(new List<ClipperLib.IntPoint>(path.Select((v) => new ClipperLib.IntPoint(v.x * 1024, v.y * 1024))));

                float scaledRadius = radius * 1024;

                var offsetPaths = ClipperLib.Clipper.OffsetPaths(paths, scaledRadius, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosed, 3);
                var vectorOffsetPath = offsetPaths[0].Select((v) => new Vector2(v.X / 1024f, v.Y / 1024f));
                border = new Polygon(vectorOffsetPath.Select(toPolygonPoint));
            }
            else
                border = null;

            Polygon centre = new Polygon(path.Select(toPolygonPoint));

            // Splits any edge longer than 20 units (squared length 400) at its midpoint, and j--
            // re-checks the shortened edge, so a 50-unit edge ends up as four 12.5-unit edges. For
            // the closing edge, the midpoint is inserted at the end of the list instead of at
            // index 0.
            Action<Polygon> subdivide = (polygon) =>
            {
                var points = polygon.Points;
                for (int j = 0; j < points.Count; j++)
                {
                    int nextJ = j + 1;
                    if (nextJ == points.Count)
                        nextJ = 0;

                    TriangulationPoint p1 = points[j];
                    TriangulationPoint p2 = points[nextJ];

                    double xDifference = p2.X - p1.X;
                    double yDifference = p2.Y - p1.Y;

                    const double targetEdgeLengthSqr = 400;

                    double edgeLengthSqr = xDifference * xDifference + yDifference * yDifference;
                    if (edgeLengthSqr > targetEdgeLengthSqr)
                    {
                        TriangulationPoint midPoint = new TriangulationPoint(p1.X + xDifference * 0.5, p1.Y + yDifference * 0.5);

                        if (nextJ == 0)
                            nextJ = j + 1;

                        points.Insert(nextJ, midPoint);
                        j--;
                    }
                }
            };
            if (border != null)
                subdivide(border);
            subdivide(centre);

            // Add centre as a hole.
            if (border != null)
                border.AddHole(centre);

            // Enforce maximumTriangleArea.
            if (maximumTriangleArea != 0)
            {
                Func<TriangulationPoint, TriangulationPoint, double> DistanceSqr =
                    (TriangulationPoint p1, TriangulationPoint p2) =>
                {
                    double xDifference = p2.X - p1.X;
                    double yDifference = p2.Y - p1.Y;
                    return xDifference * xDifference + yDifference * yDifference;
                };

                // Triangulates repeatedly, adding the centroid of each triangle larger than
                // maximumTriangleArea as a Steiner point, until a pass adds none. A centroid
                // within 1 unit of any corner is not added, which ends the loop for thin
                // triangles.
                Action<Polygon> enforceArea = (polygon) =>
                {
                    bool enforced;
                    do
                    {
                        P2T.Triangulate(polygon);

                        enforced = true;

                        foreach (DelaunayTriangle triangle in polygon.Triangles)
                        {
                            if (triangle.Area() > this.maximumTriangleArea)
                            {
                                TriangulationPoint centroid = triangle.Centroid();
                                if (triangle.Points.All((p) => DistanceSqr(p, centroid) > 1))
                                {
                                    polygon.AddSteinerPoint(centroid);
                                    enforced = false;
                                }
                            }
                        }
                    }
                    while (!enforced);
                };
                if (border != null)
                    enforceArea(border);
                enforceArea(centre);
            }
            else
            {
                if (border != null)
                    P2T.Triangulate(border);
                P2T.Triangulate(centre);
            }

            // Points used by centre triangles; these get the opaque colour.
            var centreVertices = new HashSet<TriangulationPoint>(centre.Triangles.SelectMany((t) => t.Points));

            IEnumerable<DelaunayTriangle> allTriangles = centre.Triangles;
            if (border != null)
                allTriangles = allTriangles.Concat(border.Triangles);
            // Centre triangles come first, so a vertex shared by both rings is first added from
            // the centre and keeps the opaque colour.
            foreach (DelaunayTriangle dTriangle in allTriangles)
            {
                // Each triangle's points are taken in reverse order, which flips its winding in
                // the mesh.
                foreach (TriangulationPoint dVertex in dTriangle.Points.Reverse())
                {
                    Vector2 vertex = new Vector2(dVertex.Xf, dVertex.Yf);

                    // Truncating to 1/64 cells merges nearby points: x values of 0.500 and 0.510
                    // both map to 32. The first point added to a cell sets its position, UV and
                    // colour.
                    ClipperLib.IntPoint newVertexKey = new ClipperLib.IntPoint((Int64)(int)(vertex.x * 64), (Int64)(int)(vertex.y * 64));
                    int index;
                    if (!newVertices.TryGetValue(newVertexKey, out index))
                    {
                        index = vertices.Count;
                        newVertices[newVertexKey] = index;
                        vertices.Add(vertex);
                        UVs.Add(Vector2.Scale(vertex, this.tiling) + this.offset);
                        colors.Add(centreVertices.Contains(dVertex) ? fullColor : shadowColor);
                    }

                    triangles.Add(index);
                }
            }
        }

        Mesh mesh = this.rendererGameObject.GetComponent<MeshFilter>().sharedMesh;
        // Clearing first keeps the new vertex array from being checked against the old triangle
        // indices.
        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.uv = UVs.ToArray();
        mesh.colors32 = colors.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();

        this.UpdateMaterial();
    }

    private void OnEnable()
    {
        if (this.rendererGameObject == null)
            return;

        // The companion's visibility follows this component's enabled state.
        this.rendererGameObject.SetActive(true);
    }

    private void OnDisable()
    {
        if (this.rendererGameObject == null)
            return;

        this.rendererGameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (this.rendererGameObject != null)
        {
            // The mesh made in Start is not destroyed with its object.
            UnityEngine.Object.DestroyImmediate(this.rendererGameObject.GetComponent<MeshFilter>().sharedMesh);
            UnityEngine.Object.DestroyImmediate(this.rendererGameObject);
        }
        this.rendererGameObject = null;
    }

    private void Update()
    {
        // Picks up material changes made after SetUp, including in the editor.
        if (this.material != this.usedMaterial)
            this.UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        this.rendererGameObject.GetComponent<MeshRenderer>().material = this.material;
        this.usedMaterial = this.material;
    }
}
