/*
 * Collects dots each frame through AddDotWithShadow, and in LateUpdate writes each dot and its
 * shadow as quads into one dynamic mesh on a hidden GameObject. It then empties its lists, so
 * callers must add their dots again every frame. Each shadow's offset and scale come from the
 * scene light through SpriteShadowPositioner and are cached per shadow plane Z. The material and
 * UVs come from a "Line" sprite found by a SpriteFinder that all enabled instances share. The
 * vertex buffers only grow, so the topology is rebuilt only when more vertices are needed than
 * before.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A renderer for producing dots (quads with a sprite but colored differently), each with a shadow.
///
/// All dots and their shadows are rendered into a single mesh on one GameObject.
/// </summary>
public class DotsRenderer : MonoBehaviour
{
    /// <summary>
    /// One square quad to draw: its centre, its side length, its vertex color, and the Z of the
    /// plane its shadow falls on.
    /// </summary>
    private struct Dot
    {
        public Vector3 position;
        public float width;
        public Color32 color;
        public float shadowPlaneZ;
        
        public Dot(Vector3 position, float width, Color32 color, float shadowPlaneZ)
        {
            this.position = position;
            this.width = width;
            this.color = color;
            this.shadowPlaneZ = shadowPlaneZ;
        }
    }
    
    private const int dotVertexCount = 4;
    /// <summary>
    /// Shadow quads are pushed this far along +Z, behind their dots.
    /// </summary>
    private const float realShadowOffset = 3 * 0.001f;

    private static SpriteFinder lineSpriteFinder;
    /// <summary>
    /// This is the sprite whose UVs spriteUVPrototype holds now; because it is static, one instance
    /// computes the UVs and the others reuse them.
    /// </summary>
    private static tk2dSpriteDefinition spriteUVPrototypeSetFor;
    private static Vector2[] spriteUVPrototype = new Vector2[dotVertexCount];
    /// <summary>
    /// OnEnable and OnDisable create the shared lineSpriteFinder when this count reaches 1 and drop
    /// it when it returns to 0.
    /// </summary>
    private static int activeInstanceCount = 0;
    private static int[] trianglesPrototype = new int[] { 0, 3, 1, 3, 0, 2 };
    private static Vector2[] uvPrototype = new Vector2[] { new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0) };
    private static Color32 shadowColor = new Color32(0, 0, 0, 255);

    private List<Dot> dots = new List<Dot>();
    private List<Dot> shadows = new List<Dot>();

    private Mesh mesh;
    private Transform rendererTransform;
    private MeshRenderer renderer;
    private tk2dSpriteDefinition lastLineSprite;
    private Transform sceneLight;
    /// <summary>
    /// NaN never equals any Z, so the first AddDotWithShadow after a reset always recomputes the
    /// shadow offset.
    /// </summary>
    private float shadowCalculatedForPlaneZ = float.NaN;
    private Material oldMaterial;
    /// <summary>
    /// These reused vertex and color buffers only grow, and their length is the mesh's vertex
    /// count.
    /// </summary>
    private Vector3[] vectors;
    private Color32[] colors;
    private Vector2 shadowDelta;
    private float shadowScale;

    /// <summary>
    /// The shadow is a black copy of the dot with the dot's alpha, shifted by shadowDelta and by
    /// realShadowOffset in Z, with its width scaled by shadowScale. The offset and scale are
    /// recomputed only when shadowPlaneZ differs from the previous call's value, so adding dots
    /// grouped by plane Z avoids repeated lookups.
    /// </summary>
    public void AddDotWithShadow(Vector3 position, float width, Color32 color, float shadowPlaneZ)
    {
        dots.Add(new Dot(position, width, color, shadowPlaneZ));

        if (shadowPlaneZ != shadowCalculatedForPlaneZ)
        {
            SpriteShadowPositioner.GetShadowOffsetAndScale(sceneLight, transform, shadowPlaneZ,
                out shadowDelta, out shadowScale);
            shadowCalculatedForPlaneZ = shadowPlaneZ;
        }

        Color32 shadowColorNow = shadowColor;
        // The shadow keeps the dot's alpha, so a translucent dot gets an equally translucent
        // shadow.
        shadowColorNow.a = color.a;

        shadows.Add(new Dot(
            new Vector3(position.x + shadowDelta.x, position.y + shadowDelta.y, position.z + realShadowOffset),
            width * shadowScale,
            shadowColorNow,
            shadowPlaneZ
        ));
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        sceneLight = SpriteShadowPositioner.GetSceneLight();

        // The mesh lives on a separate hidden, unsaved object that stays on this object's layer.
        GameObject rendererGameObject = new GameObject("Smooth Dot Renderer");
        rendererGameObject.layer = gameObject.layer;
        rendererTransform = rendererGameObject.transform;
        renderer = rendererGameObject.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = rendererGameObject.AddComponent<MeshFilter>();
        rendererGameObject.hideFlags = HideFlags.HideAndDontSave;

        var mesh = this.mesh = new Mesh();
        // The mesh is marked dynamic because its vertices and colors are rewritten every frame.
        mesh.MarkDynamic();
        meshFilter.sharedMesh = mesh;
    }

    // LateUpdate is called every frame, if the Behaviour is enabled.
    // http://unity3d.com/support/documentation/ScriptReference/MonoBehaviour.LateUpdate.html
    private void LateUpdate()
    {
        // If no Line sprite can be found, the component disables itself, and OnDisable then hides
        // the renderer.
        var spriteUsed = lineSpriteFinder.Update();
        if (spriteUsed == null)
        {
            enabled = false;
            return;
        }

        bool spriteChanged = lastLineSprite != spriteUsed;
        if (spriteChanged)
            lastLineSprite = spriteUsed;

        // uvs[0] gives the start of the sprite's rectangle, and uvs[1].x and uvs[2].y give its far
        // edges. For example, if uvs[0] is (0.5, 0.25), uvs[1].x is 0.75 and uvs[2].y is 0.5, the
        // extent is (0.25, 0.25), and the unit corner (1, 1) maps to (0.75, 0.5).
        if (spriteUsed != spriteUVPrototypeSetFor)
        {
            var spriteUVs = spriteUsed.uvs;
            var spriteUV0 = spriteUVs[0];
            var outputUVStart = spriteUV0;
            var outputUVExtent = new Vector2(spriteUVs[1].x - spriteUV0.x, spriteUVs[2].y - spriteUV0.y);
            for (int j = spriteUVPrototype.Length, i = 0; i < j; ++i)
                spriteUVPrototype[i] = Vector2.Scale(uvPrototype[i], outputUVExtent) + outputUVStart;

            spriteUVPrototypeSetFor = spriteUsed;
        }

        Material material = spriteUsed.materialInst;
        if (oldMaterial != material)
        {
            renderer.sharedMaterial = material;
            oldMaterial = material;
        }
        
        // The hidden object has no parent, so this puts it at this object's world position, and
        // dot positions are offsets from that point that ignore this object's rotation and scale.
        rendererTransform.localPosition = transform.position;

        int commonCount = dots.Count;

        // Each dot has a shadow, so there are two quads per dot.
        int quadCount = commonCount * 2;
        // Despite its name, this is the vertex count: 10 dots give 20 quads and 80 vertices.
        int indexCount = quadCount * dotVertexCount;
        // Starting at -1 before the first allocation means even a first frame with zero dots
        // counts as a topology change and allocates buffers.
        int oldVectorCount = this.vectors == null ? -1 : this.vectors.Length;

        // The buffers only grow; with fewer dots than before, the old size is kept and the unused
        // vertices are zeroed below.
        bool meshTopologyChanged = indexCount > oldVectorCount;	// i.e. this means that they are changing the number of dots
        if (meshTopologyChanged)
        {
            oldVectorCount = indexCount;
            this.vectors = new Vector3[oldVectorCount];
            this.colors = new Color32[oldVectorCount];
        }
        Vector3[] vectors = this.vectors;
        Color32[] colors = this.colors;

        int vectorIndex = 0;
        // Shadows are written first, so their quads come before the dots' quads in the vertex
        // order.
        for (int pass = 0; pass < 2; ++pass)
        {
            List<Dot> dots = pass == 0 ? shadows : this.dots;

            for (int dotIndex = 0; dotIndex < commonCount; ++dotIndex)
            {
                Dot dot = dots[dotIndex];
                Vector3 p = dot.position;
                Color32 c = dot.color;
                float x = p.x;
                float y = p.y;
                float z = p.z;

                float halfWidth = dot.width * 0.5f;
                vectors[vectorIndex] = new Vector3(x - halfWidth, y - halfWidth, z);
                colors[vectorIndex] = c;
                ++vectorIndex;

                vectors[vectorIndex] = new Vector3(x + halfWidth, y - halfWidth, z);
                colors[vectorIndex] = c;
                ++vectorIndex;

                vectors[vectorIndex] = new Vector3(x - halfWidth, y + halfWidth, z);
                colors[vectorIndex] = c;
                ++vectorIndex;

                vectors[vectorIndex] = new Vector3(x + halfWidth, y + halfWidth, z);
                colors[vectorIndex] = c;
                ++vectorIndex;
            }
        }

        // Leftover vertices from an earlier, larger frame collapse to the origin, which gives
        // their quads zero area.
        for (; vectorIndex < oldVectorCount; ++vectorIndex)
            vectors[vectorIndex] = Vector3.zero;

        var mesh = this.mesh;
        // When the buffers grow, the mesh is cleared and every attribute, including the triangles,
        // is rebuilt below.
        if (meshTopologyChanged)
            mesh.Clear();
        mesh.vertices = vectors;
        // Assigning triangles recalculates bounds, so the explicit call is needed only when the
        // triangles are not reassigned.
        if (!meshTopologyChanged)
            mesh.RecalculateBounds();
        mesh.colors32 = colors;

        // Only update UVs when the sprite changed or the mesh topology changed.
        if (meshTopologyChanged || spriteChanged)
        {
            Vector2[] uv = new Vector2[oldVectorCount];
            // Each vertex gets the sprite UV of its corner, which is its index modulo 4.
            for (int i = 0; i < oldVectorCount; ++i)
                uv[i] = spriteUVPrototype[i % dotVertexCount];
            mesh.uv = uv;
        }

        // Update the triangles only if the mesh changed
        if (meshTopologyChanged)
        {
            // The vertex buffer is overwritten here to serve as the normals array, with every
            // normal set to -Z; the next LateUpdate rewrites it with positions.
            Vector3[] normals = vectors;
            Vector3 back = Vector3.back;
            for (int i = 0; i < oldVectorCount; ++i)
                normals[i] = back;
            mesh.normals = normals;

            int trianglesPrototypeLength = trianglesPrototype.Length;
            // This is the number of triangle indices: 6 per quad, so 20 quads need 120. Each quad
            // repeats the prototype shifted 4 vertices past the previous quad.
            int faceCount = trianglesPrototypeLength * quadCount;
            int[] triangles = new int[faceCount];
            int triangleIndex = 0;
            int vectorThreshold = 0;
            for (int quadIndex = 0; quadIndex < quadCount; ++quadIndex)
            {
                for (int t = 0; t < trianglesPrototypeLength; ++t, ++triangleIndex)
                    triangles[triangleIndex] = trianglesPrototype[t] + vectorThreshold;
                vectorThreshold += dotVertexCount;
            }
            mesh.triangles = triangles;
        }

        // The frame's dots are used up here. Resetting the cached plane Z makes the next frame
        // recompute the shadow offset, which picks up any movement of this object or the light.
        dots.Clear();
        shadows.Clear();
        shadowCalculatedForPlaneZ = float.NaN;
    }

    private void OnEnable()
    {
        // The hidden renderer's visibility follows this component's enabled state.
        if (renderer)
            renderer.enabled = true;

        // The sprite finder is shared by all active instances.
        if (++activeInstanceCount == 1)
            lineSpriteFinder = new SpriteFinder("Line");
    }

    private void OnDisable()
    {
        if (renderer)
            renderer.enabled = false;

        // When the last instance is disabled, the shared finder and the cached sprite are dropped,
        // so the UVs are recomputed for whichever sprite is found next.
        if (--activeInstanceCount == 0)
        {
            lineSpriteFinder = null;
            spriteUVPrototypeSetFor = null;
        }
    }

    private void OnDestroy()
    {
        // The hidden object has no parent and the mesh is a separate object, so neither is
        // destroyed with this one, and both are destroyed here.
        if (rendererTransform != null)
            DestroyImmediate(rendererTransform.gameObject);
        if (mesh != null)
            DestroyImmediate(mesh);

        rendererTransform = null;
        renderer = null;
        mesh = null;
    }
    
    /// <summary>
    /// Pad out our data to make sure that the mesh is allocated.
    /// </summary>
    /// 
    /// <param name="dotCount">How many dots to prepare for.</param>
    /// <remarks>
    /// This should prevent [[Mesh.RecalculateBounds]] from showing up when profiling (which is what causes the giant
    /// hitches).
    /// </remarks>
    public void WarmUp(int dotCount)
    {
        dots.Capacity = dotCount;
        shadows.Capacity = dotCount;
        Vector3 pos = Vector3.zero;
        Color32 color = new Color32(255, 255, 255, 255);
        // This queues dotCount dummy dots at the origin and renders them at once, so buffers and
        // triangles for 2 × dotCount quads are allocated now. Later frames with up to that many
        // dots then reuse them without a topology change.
        for (int i = 0; i < dotCount; ++i)
            AddDotWithShadow(pos, 1, color, 0);
        LateUpdate();
    }
}
