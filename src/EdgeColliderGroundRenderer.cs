using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to render an EdgeCollider2D as a mesh, with a specified [[Material]].
/// </summary>
/// 
/// <remarks>
/// [http://docs.unity3d.com/Documentation/Components/class-EdgeCollider2D.html]
/// Note the "Ensure that the start and end points are aligned (to allow looping)." text.
/// The implementation should ensure that the points go in increasing X - if they go in decreasing X, they will
/// be reversed.
///
/// [http://docs.unity3d.com/Documentation/Components/TextureMapping.html]
/// [http://unity3d.com/support/documentation/ScriptReference/Mesh.html]
///
/// It's not a great idea to share the Mesh data. (Apparently they're designed to be editable.) So we create one each.
/// </remarks>
[ExecuteInEditMode]
public class EdgeColliderGroundRenderer : MonoBehaviour, DestroyWhenNoLongerUsed.User
{
    public Material material;
    public Vector2 tiling = new Vector2(1, 1);
    public Vector2 offset;
    /// <summary>
    /// How far below the lowest point of the edge the filled mesh reaches.
    /// </summary>
    public float groundDepth = 128;
    public bool isStatic;
    public EdgeCollider2D collider;

    private GameObject rendererGameObject;
    private Material usedMaterial;

    private void Start()
    {
        // The mesh is kept on a separate hidden object; IsUsing lets DestroyWhenNoLongerUsed
        // recognise it.
        GameObject go = rendererGameObject = new GameObject("EdgeColliderGroundRenderer");

        go.AddComponent<MeshRenderer>();
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();

        Transform t = transform;

        // A static ground copies this transform once, while any other ground follows it every
        // frame through CopyTransform.
        if (isStatic)
        {
            Transform gt = go.transform;
            gt.localPosition = t.position;
            gt.localRotation = t.rotation;
            gt.localScale = t.lossyScale;
        }
        else
            go.AddComponent<CopyTransform>().source = t;

        go.hideFlags = HideFlags.HideAndDontSave;

        SetUp();
    }

    public bool IsUsing(GameObject go)
    {
        return rendererGameObject == go;
    }

    /// <summary>
    /// Public so it can be called again to rebuild the mesh after the collider's points change.
    /// </summary>
    public void SetUp()
    {
        EdgeCollider2D edgeCollider2D = collider;
        if (edgeCollider2D == null)
            edgeCollider2D = GetComponent<EdgeCollider2D>();
        if (edgeCollider2D == null)
            return;

        // The points are a copy, so adding the offset and reversing them below does not change the
        // collider.
        Vector2[] points = edgeCollider2D.points;

        // Each point adds three vertices: the bottom at minY, the edge itself, and a transparent
        // one fakeOffset above it that softens the top edge.
        int vectorCount = points.Length;
        int vectorThreshold = 3;
        int dataLength = vectorCount * vectorThreshold;
        // For example, 5 points give 4 segments, each with two quads of six indices, so 48
        // indices.
        int tricount = (vectorCount - 1) * 2 /* 2D */ * 2 /* two triangles per box */ * 3 /* three vertices per triangle  */;

        List<Vector3> vectors = new List<Vector3>(dataLength);
        List<Vector2> uvs = new List<Vector2>(dataLength);
        List<Color32> colors = new List<Color32>(dataLength);
        List<int> tris = new List<int>(tricount);
        
        Vector2 localOffsetWTF = edgeCollider2D.offset;
        Color32 realColour = new Color32(255, 255, 255, 255);
        Color32 fakeColour = realColour;
        fakeColour.a = 0;
        
        // Set up this data
        for (int i = 0; i < vectorCount; ++i)
            points[i] += localOffsetWTF;

        // The bottom is flat, set from the lowest point, so the depth under higher points is
        // greater than groundDepth.
        float groundLevel = float.MaxValue;
        for (int i = 0; i < vectorCount; ++i)
            groundLevel = Mathf.Min(groundLevel, points[i].y);
        const float fakeOffset = 0.03125f;
        float minY = groundLevel - groundDepth;

        // Ensure direction
        if (points[vectorCount - 1].x < points[0].x)
            Array.Reverse(points);
        
        // Push through the data
        for (int i = 0; i < vectorCount; ++i)
        {
            Vector2 v = points[i];
            Vector2 minV = new Vector2(v.x, minY);
            Vector2 realV = v;
            Vector2 fakeV = new Vector2(v.x, v.y + fakeOffset);

            vectors.Add(minV);
            colors.Add(realColour);
            uvs.Add(UV(minV));

            vectors.Add(realV);
            colors.Add(realColour);
            uvs.Add(UV(realV));

            vectors.Add(fakeV);
            colors.Add(fakeColour);
            uvs.Add(UV(fakeV));

            // Set the triangles
            if (i != vectorCount - 1)
            {
                // Vertex index 3i is the bottom, 3i + 1 the edge and 3i + 2 the faded top; adding
                // 3 gives the same vertex at the next point.
                int a = i * 3;
                int b = a + 3;
                int c = a + 1;
                int d = c + 3;

                int e = a + 2;
                int f = e + 3;

                AddRect(tris, a, b, d, c);
                AddRect(tris, c, d, f, e);
            }
        }

        // Generate the mesh
        Mesh mesh = rendererGameObject.GetComponent<MeshFilter>().sharedMesh;

        // Clearing first stops the old triangles indexing the new, possibly shorter, vertex array.
        mesh.Clear();

        mesh.vertices = vectors.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.colors32 = colors.ToArray();
        mesh.triangles = tris.ToArray();

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();

        UpdateMaterial();
    }

    private static void AddRect(List<int> indices, int v0, int v1, int v2, int v3)
    {
        // Splits the quad v0, v1, v2, v3 along the diagonal from v0 to v2.
        indices.AddRange(new int[] { v0, v2, v1, v2, v0, v3 });
    }

    private Vector2 UV(Vector2 v)
    {
        // UVs come from the point positions, so the texture tiles in world units instead of
        // stretching along the edge.
        return Vector2.Scale(v, tiling) + offset;
    }

    private void OnEnable()
    {
        if (rendererGameObject == null)
            return;		// This can occur in the Editor when the build is called before Start.

        rendererGameObject.SetActive(true);
    }

    private void OnDisable()
    {
        if (rendererGameObject == null)
            return;		// This can occur in the Editor when the build is called before Start.

        rendererGameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (rendererGameObject != null)
        {
            // The mesh made in Start is not destroyed with its object.
            UnityEngine.Object.DestroyImmediate(rendererGameObject.GetComponent<MeshFilter>().sharedMesh);
            UnityEngine.Object.DestroyImmediate(rendererGameObject);
        }

        rendererGameObject = null;
    }

    private void Update()
    {
        // Polled each frame so changing the material in the inspector takes effect without a
        // rebuild.
        if (material != usedMaterial)
            UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        // Assigning .material gives the renderer its own copy of the material.
        rendererGameObject.GetComponent<MeshRenderer>().material = material;
        usedMaterial = material;
    }
}
