using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The twin of DotsRenderer for lines, each with a shadow. A line is the "Line" sprite (a round
/// dot) stretched between its ends, so it has round caps and a line of no length is a dot.
///
/// All lines and their shadows are rendered into a single mesh on one GameObject.
/// </summary>
public class LinesRenderer : MonoBehaviour
{
    /// <summary>
    /// Holds one line; shadows use the same struct with a black colour and a scaled thickness.
    /// </summary>
    private struct Line
    {
        public Vector3 a;
        public Vector3 b;
        public float thickness;
        public Color32 color;

        public Line(Vector3 a, Vector3 b, float thickness, Color32 color)
        {
            this.a = a;
            this.b = b;
            this.thickness = thickness;
            this.color = color;
        }
    }

    /// <summary>
    /// Four pairs of vertices across the line (the outer end of the first cap, the two ends, the
    /// outer end of the second cap) make three quads per line.
    /// </summary>
    private const int lineVertexCount = 8;
    /// <summary>
    /// Pushes shadows slightly further along z than their lines so the two do not fight for depth.
    /// </summary>
    private const float realShadowOffset = 3 * 0.001f;

    /// <summary>
    /// The caps take the sprite's two halves and the body its middle column.
    /// </summary>
    private static Vector2[] uvPrototype = new Vector2[] {
        new Vector2(0, 0), new Vector2(0, 1), new Vector2(0.5f, 0), new Vector2(0.5f, 1),
        new Vector2(0.5f, 0), new Vector2(0.5f, 1), new Vector2(1, 0), new Vector2(1, 1) };
    /// <summary>
    /// Two triangles for each of the three quads; vertex 2i is on one side of the line and 2i + 1
    /// on the other.
    /// </summary>
    private static int[] trianglesPrototype = new int[] { 0, 3, 2, 3, 0, 1, 2, 5, 4, 5, 2, 3, 4, 7, 6, 7, 4, 5 };
    private static Color32 shadowColor = new Color32(0, 0, 0, 255);

    private List<Line> lines = new List<Line>();
    private List<Line> shadows = new List<Line>();

    private SpriteFinder lineSpriteFinder;
    private Mesh mesh;
    private Transform rendererTransform;
    private MeshRenderer renderer;
    private tk2dSpriteDefinition uvsSetFor;
    private Transform sceneLight;
    /// <summary>
    /// NaN never equals any plane z, so the first line in a frame always recalculates the shadow
    /// offset.
    /// </summary>
    private float shadowCalculatedForPlaneZ = float.NaN;
    private Vector3[] vectors;
    private Color32[] colors;
    private Vector2 shadowDelta;
    private float shadowScale;

    /// <summary>
    /// Lines are kept for one frame only; LateUpdate draws them and then clears the lists. Points
    /// are relative to this object's position.
    /// </summary>
    public void AddLineWithShadow(Vector3 a, Vector3 b, float thickness, Color32 color, float shadowPlaneZ = 0)
    {
        lines.Add(new Line(a, b, thickness, color));

        // The offset is cached for the last plane z only, as in DotsRenderer.
        if (shadowPlaneZ != shadowCalculatedForPlaneZ)
        {
            SpriteShadowPositioner.GetShadowOffsetAndScale(sceneLight, transform, shadowPlaneZ,
                out shadowDelta, out shadowScale);
            shadowCalculatedForPlaneZ = shadowPlaneZ;
        }

        Color32 shadowColorNow = shadowColor;
        // The shadow takes the line's alpha, so a faded line also has a faded shadow.
        shadowColorNow.a = color.a;

        var delta = new Vector3(shadowDelta.x, shadowDelta.y, realShadowOffset);
        shadows.Add(new Line(a + delta, b + delta, thickness * shadowScale, shadowColorNow));
    }

    private void Awake()
    {
        lineSpriteFinder = new SpriteFinder("Line");
        sceneLight = SpriteShadowPositioner.GetSceneLight();

        GameObject rendererGameObject = new GameObject("Smooth Line Renderer");
        rendererGameObject.layer = gameObject.layer;
        rendererTransform = rendererGameObject.transform;
        renderer = rendererGameObject.AddComponent<MeshRenderer>();
        // The renderer object is hidden and not saved with the scene; OnDestroy must remove it.
        rendererGameObject.hideFlags = HideFlags.HideAndDontSave;

        mesh = new Mesh();
        // Marked dynamic because the vertices are rewritten every frame.
        mesh.MarkDynamic();
        rendererGameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
    }

    private void LateUpdate()
    {
        var spriteUsed = lineSpriteFinder.Update();
        if (spriteUsed == null)
        {
            // Without the "Line" sprite the component turns itself off, as DotsRenderer does.
            enabled = false;
            return;
        }

        renderer.sharedMaterial = spriteUsed.materialInst;
        // The renderer object has no parent, so it follows this object's world position.
        rendererTransform.localPosition = transform.position;

        // The buffers only grow; fewer lines reuse the larger arrays and leave the spare vertices
        // at zero, where they draw nothing.
        int vertexCount = lines.Count * 2 * lineVertexCount;
        bool meshTopologyChanged = vectors == null || vertexCount > vectors.Length;
        if (meshTopologyChanged)
        {
            vectors = new Vector3[vertexCount];
            colors = new Color32[vertexCount];
        }

        // Shadows are written first so they come before the lines in the vertex order.
        int vectorIndex = 0;
        foreach (var line in shadows)
            vectorIndex = AddLineVertices(line, vectorIndex);
        foreach (var line in lines)
            vectorIndex = AddLineVertices(line, vectorIndex);
        System.Array.Clear(vectors, vectorIndex, vectors.Length - vectorIndex);

        // Clear is needed before assigning a larger vertex array, or the old triangles would index
        // the wrong data.
        if (meshTopologyChanged)
            mesh.Clear();
        mesh.vertices = vectors;
        // After a topology change the later triangles assignment recalculates the bounds.
        if (!meshTopologyChanged)
            mesh.RecalculateBounds();
        mesh.colors32 = colors;

        if (meshTopologyChanged || spriteUsed != uvsSetFor)
        {
            // Assumes the sprite's uvs 0, 1 and 2 are bottom-left, bottom-right and top-left, as
            // DotsRenderer does.
            var spriteUVs = spriteUsed.uvs;
            var uvStart = spriteUVs[0];
            var uvExtent = new Vector2(spriteUVs[1].x - uvStart.x, spriteUVs[2].y - uvStart.y);
            var uv = new Vector2[vectors.Length];
            for (int i = 0; i < uv.Length; ++i)
                uv[i] = Vector2.Scale(uvPrototype[i % lineVertexCount], uvExtent) + uvStart;
            mesh.uv = uv;
            uvsSetFor = spriteUsed;
        }

        if (meshTopologyChanged)
        {
            var normals = new Vector3[vectors.Length];
            for (int i = 0; i < normals.Length; ++i)
                normals[i] = Vector3.back;
            mesh.normals = normals;

            int prototypeLength = trianglesPrototype.Length;
            var triangles = new int[vectors.Length / lineVertexCount * prototypeLength];
            for (int i = 0; i < triangles.Length; ++i)
                triangles[i] = trianglesPrototype[i % prototypeLength] + i / prototypeLength * lineVertexCount;
            mesh.triangles = triangles;
        }

        lines.Clear();
        shadows.Clear();
        // Resets the cache so the next frame recalculates the shadow offset.
        shadowCalculatedForPlaneZ = float.NaN;
    }

    /// <summary>
    /// Writes the line's four pairs of vertices, each half the thickness to either side; the caps
    /// reach half the thickness beyond the ends.
    /// </summary>
    private int AddLineVertices(Line line, int vectorIndex)
    {
        float halfThickness = line.thickness * 0.5f;
        Vector2 along = line.b - line.a;
        float length = along.magnitude;
        along = length > 0 ? along * (halfThickness / length) : new Vector2(halfThickness, 0);
        Vector3 cap = along;
        var across = new Vector3(-along.y, along.x);

        vectorIndex = AddVertexPair(line.a - cap, across, line.color, vectorIndex);
        vectorIndex = AddVertexPair(line.a, across, line.color, vectorIndex);
        vectorIndex = AddVertexPair(line.b, across, line.color, vectorIndex);
        return AddVertexPair(line.b + cap, across, line.color, vectorIndex);
    }

    private int AddVertexPair(Vector3 position, Vector3 across, Color32 color, int vectorIndex)
    {
        vectors[vectorIndex] = position - across;
        colors[vectorIndex] = color;
        vectors[vectorIndex + 1] = position + across;
        colors[vectorIndex + 1] = color;
        return vectorIndex + 2;
    }

    private void OnEnable()
    {
        // The renderer check covers OnEnable running before Awake has created the renderer.
        if (renderer)
            renderer.enabled = true;
    }

    private void OnDisable()
    {
        if (renderer)
            renderer.enabled = false;
    }

    private void OnDestroy()
    {
        // DestroyImmediate is used because the object is hidden and created with DontSave.
        if (rendererTransform != null)
            DestroyImmediate(rendererTransform.gameObject);
        if (mesh != null)
            DestroyImmediate(mesh);
    }

    /// <summary>
    /// Sizes the mesh for lineCount lines at once, so later frames with at most that many lines
    /// avoid reallocating.
    /// </summary>
    public void WarmUp(int lineCount)
    {
        lines.Capacity = lineCount;
        shadows.Capacity = lineCount;
        Color32 color = new Color32(255, 255, 255, 255);
        for (int i = 0; i < lineCount; ++i)
            AddLineWithShadow(Vector3.zero, Vector3.zero, 1, color);
        LateUpdate();
    }
}
