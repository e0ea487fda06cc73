/*
 * Tests for the drawing components and the camera, stepped through EngineLoop frame by frame. The
 * static helpers build a sprite collection and read back the meshes that renderers keep on objects
 * outside the hierarchy, at a given position. They turn those meshes into plain lines, dots or
 * triangles, so each test can compare geometry as numbers. Most tests build a scene inside
 * EngineLoop.Build, step one or more frames, and then assert on positions, colours, counts or
 * active flags. The sprites must be created before any renderer that needs "Line" is stepped.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scenes;

// Drawing (dots and lines with their shadows, stick figures, particles, rotors, ground and sprites), the camera
// that keeps the players in view, and objects switched off while off screen.
public class DrawingCameraTests : QuietGameTest
{
    // A loaded sprite collection of the named sprites, each 4 x 2 units on a quarter of its texture.
    internal static tk2dSpriteCollectionData Sprites(params string[] names)
    {
        // Sprites are added in the order of the names. The shadow test relies on the second name,
        // "Crate", getting sprite id 1.
        var collection = New("Sprite Collection").AddComponent<tk2dSpriteCollectionData>();
        // The four UV corners span 0.5 to 0.75 on both axes. The dots test checks that a
        // renderer's mesh samples exactly these four UVs.
        var uvs = new[] { new Vector2(0.5f, 0.5f), new Vector2(0.75f, 0.5f), new Vector2(0.5f, 0.75f), new Vector2(0.75f, 0.75f) };
        foreach (var name in names)
            collection.AddSprite(name, uvs, new Material(Shader.Find("Sprite")), new Vector3(4, 2, 0));
        return collection;
    }

    // The meshes of the hidden renderer objects of that name at the drawing object's position.
    internal static Mesh[] Meshes(string rendererName, Vector3 at)
    {
        // FindObjectsOfTypeAll also returns objects hidden from the scene hierarchy, so renderers'
        // internal mesh objects can be found. Matching on position to within 1e-3 tells apart
        // renderers with the same name that sit at different places.
        return Resources.FindObjectsOfTypeAll<MeshFilter>()
            .Where(f => f.gameObject.name == rendererName && (f.transform.position - at).magnitude < 1e-3f)
            .Select(f => f.sharedMesh).ToArray();
    }

    // The lines (not their shadows, which come first) of a LinesRenderer mesh: eight vertices a line, its ends halfway
    // across the second and third vertex pairs; unused vertices are zero.
    static (Vector3 a, Vector3 b, Color32 color)[] Lines(Mesh mesh)
    {
        var v = mesh.vertices;
        var c = mesh.colors32;
        // Groups of eight vertices that are all zero are unused slots and are dropped. Each kept
        // line takes its colour from the first vertex of its group.
        var all = Enumerable.Range(0, v.Length / 8).Select(i => i * 8).Where(k => v.Skip(k).Take(8).Any(p => p != Vector3.zero))
            .Select(k => ((v[k + 2] + v[k + 3]) / 2, (v[k + 4] + v[k + 5]) / 2, c[k])).ToArray();
        // Shadows and lines come in equal numbers with shadows first, so the second half holds the
        // lines. With four groups kept, Skip(2) leaves the last two.
        return all.Skip(all.Length / 2).ToArray();
    }

    /// <summary>
    /// Gathers the lines of every matching mesh at that position into one array.
    /// </summary>
    static (Vector3 a, Vector3 b, Color32 color)[] LinesAt(Vector3 at) => Meshes("Smooth Line Renderer", at).SelectMany(m => Lines(m)).ToArray();

    // The quads a DotsRenderer mesh draws, shadows first: centre, width and colour.
    static (Vector3 centre, float width, Color32 color)[] Dots(Mesh mesh)
    {
        var v = mesh.vertices;
        var c = mesh.colors32;
        // Each quad has four vertices. Its centre is the midpoint of the first and fourth corners,
        // and its width is the x gap between the first and second. Collapsed quads are all zero,
        // so they drop out of the count.
        return Enumerable.Range(0, v.Length / 4).Select(i => i * 4).Where(k => v.Skip(k).Take(4).Any(p => p != Vector3.zero))
            .Select(k => ((v[k] + v[k + 3]) / 2, v[k + 1].x - v[k].x, c[k])).ToArray();
    }

    // Each triangle's area and how many of its corners are opaque.
    internal static (float area, int opaque)[] Triangles(Mesh mesh)
    {
        var v = mesh.vertices;
        var c = mesh.colors32;
        var t = mesh.triangles;
        // Area is half the length of the cross product of two edges from the first corner. For
        // example, corners (0,0), (1,0), (0,1) give 0.5. A corner counts as opaque only at alpha
        // 255.
        return Enumerable.Range(0, t.Length / 3).Select(i => (Vector3.Cross(v[t[3 * i + 1]] - v[t[3 * i]], v[t[3 * i + 2]] - v[t[3 * i]]).magnitude / 2,
            Enumerable.Range(0, 3).Count(j => c[t[3 * i + j]].a == 255))).ToArray();
    }

    static Camera MainCamera(Vector3 position, Transform parent = null)
    {
        // The MainCamera tag makes Camera.main return this camera.
        var camera = New("Main Camera", parent, typeof(Camera)).GetComponent<Camera>();
        camera.gameObject.tag = "MainCamera";
        camera.transform.localPosition = position;
        // A fixed 2:1 aspect makes view widths predictable: twice the half height at any distance.
        camera.aspect = 2;
        return camera;
    }

    [Fact]
    public void DotsAreOneMeshAFrameWithTheirShadowsAndTheMeshGrowsWithTheDots()
    {
        New("Scene Light").transform.position = new Vector3(-10, 10, -10);
        var dots = New("Dots").AddComponent<DotsRenderer>();
        // This first frame runs before any collection holds a "Line" sprite.
        EngineLoop.Step();
        // Without the "Line" sprite it switches itself off until it is enabled again.
        Assert.False(dots.enabled);
        var sprite = Sprites("Line").spriteDefinitions[0];
        dots.enabled = true;
        var red = new Color32(255, 0, 0, 200);
        // Dots are added for one frame. The next frame's mesh shows only the dots added since, as
        // the later steps show.
        dots.AddDotWithShadow(new Vector3(2, 0, 0), 1, red, 1);
        EngineLoop.Step();

        // Single asserts that exactly one dot mesh sits at the renderer's position.
        var mesh = Meshes("Smooth Dot Renderer", Vector3.zero).Single();
        var drawn = Dots(mesh);
        // The light at (-10, 10, -10) casts onto z = 1 a shadow 1.1 times larger, moved by (1, -1), set behind.
        Assert.Equal(2, drawn.Length);
        Near(new Vector3(3, -1, 0.003f), drawn[0].centre);
        Assert.Equal(1.1f, drawn[0].width, 3);
        Assert.Equal(new Color32(0, 0, 0, 200), drawn[0].color);
        Near(new Vector3(2, 0, 0), drawn[1].centre);
        Assert.Equal((1f, red), (drawn[1].width, drawn[1].color));
        // 12 indices make four triangles: two quads, one for the dot and one for its shadow.
        Assert.Equal(12, mesh.triangles.Length);
        // Once duplicates are removed, the mesh's UVs are exactly the sprite's four corners, so
        // every quad samples the whole "Line" region.
        Assert.Equal(sprite.uvs.OrderBy(u => u.x).ThenBy(u => u.y), mesh.uv.Distinct().OrderBy(u => u.x).ThenBy(u => u.y));
        Assert.Same(sprite.materialInst, Resources.FindObjectsOfTypeAll<MeshRenderer>().Single(r => r.gameObject.name == "Smooth Dot Renderer").sharedMaterial);

        // Three dots: the mesh grows. Then one: it keeps its size with the spare quads collapsed.
        for (int i = 0; i < 3; i++)
            dots.AddDotWithShadow(new Vector3(i, 5, 0), 1, red, 1);
        EngineLoop.Step();
        // The single dot from the previous frame is gone. Three dots and three shadows make 6
        // quads, so 24 vertices, 36 indices and 6 visible quads.
        Assert.Equal((24, 36, 6), (mesh.vertices.Length, mesh.triangles.Length, Dots(mesh).Length));
        dots.AddDotWithShadow(new Vector3(-3, 0, 0), 1, red, 1);
        EngineLoop.Step();
        // Only 2 of the 6 quads are used now. The other 4 are zeroed rather than removed, so the
        // vertex count stays 24.
        Assert.Equal(24, mesh.vertices.Length);
        // The dot itself comes last, because its shadow is written before it.
        Near(new Vector3(-3, 0, 0), Dots(mesh).Last().centre);
        Assert.Equal(2, Dots(mesh).Length);
    }

    [Fact]
    public void StickFiguresDrawLinesToTheirActiveChildrenInTheirPlayersColours()
    {
        Sprites("Line");
        CharacterColor figure = null;
        tk2dSprite helmet = null;
        EngineLoop.Build(() =>
        {
            figure = New("Figure", null, typeof(LinesRenderer), typeof(CharacterColor)).GetComponent<CharacterColor>();
            var body = New("Body", figure.transform, typeof(LinesToChildren));
            body.transform.localPosition = new Vector3(0, 1, 0);
            New("Left Hand", body.transform).transform.localPosition = new Vector3(-1, 0, 0);
            New("Right Hand", body.transform).transform.localPosition = new Vector3(1, 0, 0);
            // An inactive child gets no line, which is why only three lines are expected.
            New("Lost Hand", body.transform).SetActive(false);
            var face = New("Face", figure.transform, typeof(LinesToChildren));
            face.transform.localPosition = new Vector3(0, 2, 0);
            New("Eye", face.transform).transform.localPosition = new Vector3(0.2f, 0, 0);
            helmet = New("Helmet", figure.transform, typeof(tk2dSprite), typeof(FlatSprite)).GetComponent<tk2dSprite>();
            figure.body = new[] { body.GetComponent<LinesToChildren>() };
            figure.face = face.GetComponent<LinesToChildren>();
            figure.helmet = helmet.GetComponent<FlatSprite>();
            // The setter gives the body green and the helmet blue. The face colour is not set here
            // and is read back from figure.faceColor.
            var setter = New("Colour Setter", figure.transform).AddComponent<CharacterColorSetter>();
            setter.bodyColor = new Color(0, 1, 0);
            setter.helmetColor = Color.blue;
        });
        EngineLoop.Step();

        var face = (Color32)figure.faceColor;
        // Each LinesToChildren object draws from its own world position to each active child's
        // position. Body (0,1) goes to hands (-1,1) and (1,1), then face (0,2) goes to eye
        // (0.2,2). The order is body lines before face lines.
        Assert.Equal(new[] {
            (new Vector3(0, 1, 0), new Vector3(-1, 1, 0), (Color32)new Color(0, 1, 0)),
            (new Vector3(0, 1, 0), new Vector3(1, 1, 0), (Color32)new Color(0, 1, 0)),
            (new Vector3(0, 2, 0), new Vector3(0.2f, 2, 0), face) }, LinesAt(Vector3.zero));
        Assert.Equal(Color.blue, helmet.color);

        // The player's colours, as Player hands them over once it controls the figure.
        figure.SetColors(new CharacterColors(new Color(1, 0, 0), Color.yellow, Color.white));
        EngineLoop.Step();
        Assert.Equal(new[] { new Color(1, 0, 0), new Color(1, 0, 0), Color.white }.Select(c => (Color32)c), LinesAt(Vector3.zero).Select(l => l.color));
        Assert.Equal(Color.yellow, helmet.color);
    }

    [Fact]
    public void ParticlesAreDrawnAsLinesAlongTheirVelocityOrAsDotsFadingAtTheEndOfTheirLives()
    {
        Sprites("Line");
        ParticleSystem system = null;
        EngineLoop.Build(() =>
        {
            // One object carries both a lines and a dots renderer, so particles can go to either
            // one depending on their size.
            system = New("Sparks", null, typeof(ParticleSystem), typeof(ParticleRotationFollowsVelocity), typeof(LinesRenderer), typeof(DotsRenderer),
                typeof(ParticleSystemLines)).GetComponent<ParticleSystem>();
            system.transform.position = new Vector3(5, 0, 0);
            system.maxParticles = 4;
            // Particles are simulated in world space, yet the drawn positions come out relative to
            // the emitter at (5,0,0). The dot at world (6,1,0) is read back at (1,1,0).
            system.simulationSpace = ParticleSystemSimulationSpace.World;
            system.GetComponent<ParticleSystemLines>().fadeTime = 1;
        });
        var color = new Color32(255, 255, 0, 255);
        // The first particle has a size of 2 and an upward velocity. The second has no size and a
        // short lifetime of 0.5, which is within its fade time of 1.
        system.SetParticles(new[] {
            new ParticleSystem.Particle { position = new Vector3(5, 0, 0), velocity = new Vector3(0, 3, 0), size = 2, lifetime = 10, color = color },
            new ParticleSystem.Particle { position = new Vector3(6, 1, 0), lifetime = 0.5f, color = color } }, 2);
        EngineLoop.Step(2);

        var particles = new ParticleSystem.Particle[2];
        system.GetParticles(particles);
        // The rotation follows the velocity. For straight-up motion it reads -90.
        Assert.Equal(-90, particles[0].rotation, 3);
        // Sized: a line of its size across its rotation, here along its upward velocity, about the emitter.
        var line = Assert.Single(LinesAt(system.transform.position));
        Near(new Vector3(0, -1, 0), line.a);
        Near(new Vector3(0, 1, 0), line.b);
        Assert.Equal(color, line.color);
        // Sizeless: a dot, half faded with half its fade time left.
        var dot = Dots(Meshes("Smooth Dot Renderer", system.transform.position)[0]).Last();
        Near(new Vector3(1, 1, 0), dot.centre);
        Assert.Equal(0.3f, dot.width, 4);
        Assert.Equal(128, dot.color.a);
    }

    [Fact]
    public void RotorBladesTurnAndOutlinesCloseThroughTheirLineRenderers()
    {
        Sprites("Line");
        Transform outline = null;
        EngineLoop.Build(() =>
        {
            // The camera at z = -10 is the "10 away" from which the top rotor is viewed.
            MainCamera(new Vector3(0, 0, -10));
            New("Top Rotor", null, typeof(HelicopterTopRotor));
            New("Back Rotor", null, typeof(LinesRenderer), typeof(HelicopterBackRotor)).transform.position = new Vector3(10, 0, 0);
            // The outline lines come from the polygon collider's path, drawn through a
            // LinesRendererManager on the same object.
            outline = New("Outline", null, typeof(PolygonCollider2D), typeof(LinesRendererManager), typeof(PolygonColliderOutlineLines)).transform;
            outline.position = new Vector3(0, 20, 0);
            var polygon = outline.GetComponent<PolygonCollider2D>();
            polygon.pathCount = 1;
            // A 2 by 1 rectangle. Its four edges, including the one closing back to the start, are
            // expected below.
            polygon.SetPath(0, new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(0, 1) });
        });
        EngineLoop.Step();

        // 12 degrees in a 60th of a second. The top rotor, seen edge on from 10 away, draws blades nearer the camera
        // in front.
        var top = LinesAt(Vector3.zero);
        Assert.Equal(4, top.Length);
        for (int i = 0; i < 4; i++)
        {
            // Blade i sits at 12 + 90i degrees. Its depth is sin(angle), and its tip x is scaled
            // by perspective as 10 / (10 + depth). Blades with negative sine are nearer the camera
            // and sit at z = -0.1. For i = 0 the tip x is 0.978 × 10 / 10.208 ≈ 0.958 at z = 0.
            // For i = 2 it is about -0.999 at z = -0.1.
            float angle = (12 + 90 * i) * Mathf.Deg2Rad, z = Mathf.Sin(angle) < 0 ? -0.1f : 0;
            // Contains is used because the order of the blades is not asserted.
            Assert.Contains(top, l => (l.a - new Vector3(0, 0, z)).magnitude < 1e-3f && (l.b - new Vector3(Mathf.Cos(angle) * 10 / (10 + Mathf.Sin(angle)), 0, z)).magnitude < 1e-3f);
        }
        var back = LinesAt(new Vector3(10, 0, 0));
        // The back rotor turns in the view plane. Its first blade reaches (cos 12°, sin 12°) from
        // the rotor's position and ends at the opposite point, and its second blade is 90 degrees
        // further on.
        Near(new Vector3(Mathf.Cos(12 * Mathf.Deg2Rad), Mathf.Sin(12 * Mathf.Deg2Rad), 0), back[0].a);
        Near(-back[0].a, back[0].b);
        Near(new Vector3(Mathf.Cos(102 * Mathf.Deg2Rad), Mathf.Sin(102 * Mathf.Deg2Rad), 0), back[1].a);
        Assert.Equal((Color32)Color.gray, back[0].color);

        // The edges are in path order and relative to the outline's position, ending with the edge
        // that closes the rectangle.
        Assert.Equal(new[] { (0, 0, 2, 0), (2, 0, 2, 1), (2, 1, 0, 1), (0, 1, 0, 0) },
            LinesAt(outline.position).Select(l => ((int)l.a.x, (int)l.a.y, (int)l.b.x, (int)l.b.y)));
    }

    [Fact]
    public void SpriteAndShapeShadowsFallOntoTheirPlaneAwayFromTheSceneLight()
    {
        var sprites = Sprites("Line", "Crate");
        GameObject crate = null, missing = null;
        Transform shape = null, shapeShadow = null;
        EngineLoop.Build(() =>
        {
            New("Scene Light").transform.position = new Vector3(0, 0, -10);
            crate = New("Crate");
            crate.transform.position = new Vector3(2, 1, 0);
            var look = crate.AddComponent<CurrentCollectionSprite>();
            (look.spriteName, look.color, look.scale, look.shadowPlaneZ) = ("Crate", new Color(1, 0, 0), new Vector3(2, 2, 1), 1);
            missing = New("Missing");
            // A name missing from the collection leaves the object without any tk2dSprite.
            missing.AddComponent<CurrentCollectionSprite>().spriteName = "Nothing";
            shape = New("Shape").transform;
            (shape.position, shape.rotation, shape.localScale) = (new Vector3(2, 1, 0), Quaternion.Euler(0, 0, 30), new Vector3(2, 2, 2));
            shapeShadow = New("Shape Shadow").transform;
            // The positioner copies the shape's transform onto the shadow plane.
            var positioner = shapeShadow.gameObject.AddComponent<PolygonColliderRendererShadowPositioner>();
            (positioner.source, positioner.shadowPlaneZ) = (shape, 1);
        });
        EngineLoop.Step();

        var sprite = crate.GetComponent<tk2dSprite>();
        Assert.Equal((sprites, 1, new Color(1, 0, 0), new Vector3(2, 2, 1)), (sprite.Collection, sprite.spriteId, sprite.color, sprite.scale));
        Assert.Null(missing.GetComponent<tk2dSprite>());
        // From a light 10 in front, the plane 1 behind takes a shadow 1.1 times as large and 1.1 times as far out.
        var shadow = crate.transform.Find("Sprite Shadow").GetComponent<tk2dSprite>();
        // With the light on the axis at z = -10, the object at z = 0 and the plane at z = 1, the
        // factor is (1 + 10) / (0 + 10) = 1.1. So (2,1) becomes (2.2, 1.1).
        Near(new Vector3(2.2f, 1.1f, 0.03f), shadow.transform.position);
        Near(new Vector3(1.1f, 1.1f, 1), shadow.transform.localScale);
        // The shadow reuses the crate's sprite and scale, drawn in opaque black. Its size is set
        // through the transform's scale instead.
        Assert.Equal((sprites, 1, new Color(0, 0, 0, 1), new Vector3(2, 2, 1)), (shadow.Collection, shadow.spriteId, shadow.color, shadow.scale));
        Near(new Vector3(2.2f, 1.1f, 0.03f), shapeShadow.localPosition);
        Assert.Equal(shape.rotation, shapeShadow.localRotation);
        // Scale x and y are multiplied by 1.1, and z keeps the source's 2.
        Near(new Vector3(2.2f, 2.2f, 2), shapeShadow.localScale);
    }

    [Fact]
    public void EdgeGroundIsFilledDownFromTheEdgeWithAFadedTopAndFollowsItsObject()
    {
        var ground = New("Ground", null, typeof(EdgeCollider2D));
        var edge = ground.GetComponent<EdgeCollider2D>();
        (edge.points, edge.offset) = (new[] { new Vector2(4, 1), new Vector2(2, 3), new Vector2(0, 1) }, new Vector2(1, 0));
        var renderer = ground.AddComponent<EdgeColliderGroundRenderer>();
        (renderer.groundDepth, renderer.tiling) = (10, new Vector2(0.5f, 0.5f));
        EngineLoop.Step();

        var mesh = Meshes("EdgeColliderGroundRenderer", Vector3.zero).Single();
        // Points right to left are reversed; each gives the bottom (10 below the lowest point), itself and a faded
        // copy a 32nd above.
        Near(new Vector3(1, -9, 0), mesh.vertices[0]);
        Near(new Vector3(3, 3, 0), mesh.vertices[4]);
        Near(new Vector3(5, 1.03125f, 0), mesh.vertices[8]);
        Assert.Equal(new byte[] { 255, 255, 0, 255, 255, 0, 255, 255, 0 }, mesh.colors32.Select(c => c.a));
        // The UV is the position times the tiling: (3,3) × 0.5 = (1.5, 1.5).
        Assert.Equal(new Vector2(1.5f, 1.5f), mesh.uv[4]);
        var triangles = Triangles(mesh);
        // Two gaps between points, with two triangles each for the fill and for the faded strip,
        // make 8.
        Assert.Equal(8, triangles.Length);
        // The fill is the 4 × 10 rectangle down to -9 plus the triangle (1,1), (3,3), (5,1) of
        // area 4, so 44. The strip is 4 wide and 1/32 high, so 0.125.
        Assert.Equal(44, triangles.Where(t => t.opaque == 3).Sum(t => t.area), 3);
        Assert.Equal(0.125f, triangles.Where(t => t.opaque < 3).Sum(t => t.area), 3);

        ground.transform.position = new Vector3(0, -5, 0);
        EngineLoop.Step();
        // The mesh object moves with the ground rather than being rebuilt at the origin.
        Assert.Single(Meshes("EdgeColliderGroundRenderer", new Vector3(0, -5, 0)));
    }

    [Fact]
    public void TexturizingLaysTheLongestFittingPiecesAlongEdgesAndLowersTheRenderedOutline()
    {
        // The prefab's z of 0.5 carries over into the placed piece.
        var wide = EngineLoop.NewPrefab("Wide");
        wide.transform.localPosition = new Vector3(0, 0, 0.5f);
        var slopes = new[] { EngineLoop.NewPrefab("Slope A"), EngineLoop.NewPrefab("Slope B") };
        var ground = New("Ground", null, typeof(PolygonCollider2D));
        var polygon = ground.GetComponent<PolygonCollider2D>();
        polygon.pathCount = 1;
        // The edges run (4,0) along the bottom, (0,2) on the right, (-4,2) across the top and
        // (0,-4) on the left.
        polygon.SetPath(0, new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 2), new Vector2(0, 4) });
        // An open chain: its ends are not joined.
        ground.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(10, 0), new Vector2(12, 1), new Vector2(14, 0) };
        var renderer = New("Renderer", ground.transform).AddComponent<PolygonColliderRenderer>();
        // The renderer stays disabled. The assertions below only check that its collider is
        // replaced.
        renderer.enabled = false;
        renderer.collider = polygon;
        var texturizer = ground.AddComponent<GroundTexturizer>();
        texturizer.pieces = new[] {
            new GroundTexturizer.PieceDefinition { line = new Vector2(2, 0), specs = new[] { new GroundTexturizer.PiecePlacementSpec { prefab = EngineLoop.NewPrefab("Narrow") } } },
            new GroundTexturizer.PieceDefinition { line = new Vector2(4, 0), specs = new[] { new GroundTexturizer.PiecePlacementSpec { prefab = wide } } },
            new GroundTexturizer.PieceDefinition { line = new Vector2(2, -1), specs = slopes.Select(p => new GroundTexturizer.PiecePlacementSpec { prefab = p, centered = true }).ToArray() } };
        // The bottom edge takes the 4-long wide piece whole, so the narrow piece is never used.
        // The top edge, twice the slope's length, takes two slopes centred at (3,2.5) and (1,3.5).
        // The chain's first segment, (2,1), gets nothing, and its second, (2,-1), gets a slope
        // centred at (13,0.5).
        texturizer.Texturize();

        // One wide piece on the bottom, two slopes on the top centred on their halves, none on the sides; one slope
        // on the chain.
        var pieces = ground.transform.Cast<Transform>().Where(t => t.name != "Renderer").ToArray();
        // One wide piece and three slopes. The renderer child is excluded by name.
        Assert.Equal(4, pieces.Length);
        // The wide piece is not centred: it sits at the start of the bottom edge.
        Near(new Vector3(0, 0, 0.5f), pieces.Single(p => p.name.StartsWith("Wide")).localPosition);
        Assert.Equal(new[] { new Vector3(1, 3.5f, 0), new Vector3(3, 2.5f, 0), new Vector3(13, 0.5f, 0) },
            pieces.Where(p => p.name.StartsWith("Slope")).Select(p => p.localPosition).OrderBy(p => p.x));
        Assert.All(pieces, p => Assert.True(p.gameObject.isStatic));
        // The texturizer removes itself after it runs.
        Assert.Null(ground.GetComponent<GroundTexturizer>());
        var outline = renderer.GetComponent<PolygonCollider2D>();
        Assert.Same(outline, renderer.collider);
        // The outline is a disabled copy of the polygon on the renderer object, shifted down by 1,
        // and the renderer now points at it.
        Assert.Equal((false, new Vector2(0, -1)), (outline.enabled, outline.offset));
        Assert.Equal(polygon.GetPath(0), outline.GetPath(0));
    }

    [Fact]
    public void CollisionsFromBelowAreDroppedByRemovingTheFacesThatPointDownInTheWorld()
    {
        var mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 1, 0) };
        // Up-facing floor, the same floor facing down, and an upright wall.
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 1, 0, 3, 2 };
        var upright = New("Upright", null, typeof(MeshCollider));
        upright.GetComponent<MeshCollider>().sharedMesh = mesh;
        upright.AddComponent<DisableCollisionsFromBelow>();
        var flipped = New("Flipped", null, typeof(MeshCollider));
        // Turning 180° about z makes the mesh's upward face point down in the world, so the other
        // floor triangle is the one removed.
        flipped.transform.rotation = Quaternion.Euler(0, 0, 180);
        flipped.GetComponent<MeshCollider>().sharedMesh = mesh;
        flipped.AddComponent<DisableCollisionsFromBelow>();
        EngineLoop.Step();

        Assert.Equal(new[] { 0, 1, 2, 0, 3, 2 }, upright.GetComponent<MeshCollider>().sharedMesh.triangles);
        Assert.Equal(new[] { 0, 2, 1, 0, 3, 2 }, flipped.GetComponent<MeshCollider>().sharedMesh.triangles);
        // The shared mesh itself is unchanged, so each collider gets its own filtered mesh.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 1, 0, 3, 2 }, mesh.triangles);
    }

    [Fact]
    public void WavesDriftWrappingAtTheirSpriteWidthAndBob()
    {
        // Twenty steps of 0.25 make five seconds.
        EngineLoop.FrameTime = 0.25f;
        var sprites = Sprites("Water");
        var wave = New("Wave");
        wave.transform.localPosition = new Vector3(10, 1, 3);
        tk2dSprite.AddComponent(wave, sprites, 0);
        wave.AddComponent<Wave>();
        EngineLoop.Step(20);

        // Five seconds at 1 a second, wrapped at the sprite's width of 4; 0.16 bobs a second.
        Near(new Vector3(9, 1 + Mathf.Sin(5 * 0.16f * 2 * Mathf.PI) * 0.7f, 3), wave.transform.localPosition);
    }

    [Fact]
    public void TheFirstChildIsDetachedWhileItsParentIsOffAndReturnsWhenItIsOn()
    {
        GameObject parent = null;
        Transform child = null;
        EngineLoop.Build(() =>
        {
            parent = New("Lamp", null, typeof(DetachChildWhenDisabled));
            child = New("Light", parent.transform).transform;
            child.localPosition = new Vector3(1, 0, 0);
            // The parent is moved after the child is placed, so the child sits at world (6,0,0).
            parent.transform.position = new Vector3(5, 0, 0);
        });
        EngineLoop.Step();
        Assert.Same(parent.transform, child.parent);

        parent.SetActive(false);
        EngineLoop.Step();
        // While the parent is off, the child is unparented and inactive.
        Assert.Null(child.parent);
        Assert.False(child.gameObject.activeSelf);
        parent.SetActive(true);
        EngineLoop.Step();
        Assert.Same(parent.transform, child.parent);
        Assert.True(child.gameObject.activeSelf);
        // On return the child is parented again with its old local offset, back at (6,0,0).
        Near(new Vector3(6, 0, 0), child.position);
    }

    [Fact]
    public void TheCameraKeepsEveryPlayerInViewWithinItsDistances()
    {
        Camera camera = null;
        Player[] players = null;
        EngineLoop.Build(() =>
        {
            camera = MainCamera(new Vector3(0, 0, -30));
            camera.gameObject.AddComponent<CameraPositioner>().maximumDistance = 200;
            // The players are 80 apart in x and 10 apart in y.
            players = new[] { new Vector3(-40, 0, 0), new Vector3(40, 10, 0) }.Select(p => NewPlayer(p, typeof(CameraPositionInfluencer))).ToArray();
        });
        // 300 frames give the camera time to settle on its target.
        EngineLoop.Step(300);

        // Both with the 25 margin: 105 x 35 fits a 60 degree, 2:1 view at 45.47.
        Near(new Vector3(0, 5, -52.5f / (2 * Mathf.Tan(30 * Mathf.Deg2Rad))), camera.transform.position, 0.01f);
        foreach (var player in players)
        {
            var inView = camera.WorldToViewportPoint(player.Controlling.transform.position);
            Assert.InRange(inView.x, 0.05f, 0.95f);
            Assert.InRange(inView.y, 0.05f, 0.95f);
        }

        // A spread from -40 to 1000 would need far more than 200, so the camera stops at the
        // maximum distance. Its x is centred at 480.
        players[1].Controlling.transform.position = new Vector3(1000, 10, 0);
        EngineLoop.Step(300);
        Near(new Vector3(480, 5, -200), camera.transform.position, 0.01f);

        // One player: the minimum distance, and raised so nothing below lowestOnScreenY shows.
        players[1].Controlling.gameObject.SetActive(false);
        camera.GetComponent<CameraPositioner>().lowestOnScreenY = 0;
        EngineLoop.Step(300);
        // At the distance of 30, the half height is 30 × tan 30° ≈ 17.32. Raising the camera that
        // far puts the bottom of the view at y = 0, centred on the remaining player at x = -40.
        Near(new Vector3(-40, 30 * Mathf.Tan(30 * Mathf.Deg2Rad), -30), camera.transform.position, 0.01f);
    }

    [Fact]
    public void CameraChangersApplyOnceTheRightmostMarkerIsPassedAndHoldWithinTenUnits()
    {
        // Changer<T> keeps its frame counters in statics of its closed types, which a fresh run starts at -1.
        foreach (var type in new[] { typeof(Changer<MinimumCameraDistanceChanger>), typeof(Changer<CameraOffsetXChanger>) })
            foreach (var name in new[] { "setupFrame", "updatedFrame" })
                type.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, -1);
        CameraPositioner positioner = null;
        Transform offset = null;
        Player player = null;
        EngineLoop.Build(() =>
        {
            offset = New("Camera Offset").transform;
            // The camera is a child of the offset object, so the x offset changer shows up as the
            // offset's local x.
            positioner = MainCamera(new Vector3(0, 0, -30), offset).gameObject.AddComponent<CameraPositioner>();
            var near = New("Near Marker", null, typeof(MinimumCameraDistanceChanger), typeof(CameraOffsetXChanger));
            near.transform.position = new Vector3(10, 0, 0);
            (near.GetComponent<MinimumCameraDistanceChanger>().distance, near.GetComponent<CameraOffsetXChanger>().offsetX) = (60, 5);
            var far = New("Far Marker", null, typeof(MinimumCameraDistanceChanger));
            far.transform.position = new Vector3(30, 0, 0);
            far.GetComponent<MinimumCameraDistanceChanger>().distance = 90;
            player = NewPlayer(Vector3.zero);
        });
        EngineLoop.Step();
        // No marker has been passed yet, so the distance stays at 30.
        Assert.Equal(30, positioner.minimumDistance);

        // At 15, the near marker is passed, giving 60. At 35, the far one gives 90. At 25, we are
        // within 10 of the far marker, so 90 holds. At 15, we are 15 behind it, so back to 60. At
        // 5, we are within 10 of the near marker, so 60 holds. At -1, we are 11 behind, so back to
        // 30.
        foreach (var (x, distance) in new[] { (15, 60), (35, 90), (25, 90), (15, 60), (5, 60), (-1, 30) })
        {
            player.Controlling.transform.position = new Vector3(x, 0, 0);
            EngineLoop.Step();
            Assert.Equal(distance, positioner.minimumDistance);
            if (x == 15)
            {
                // The offset eases toward 5 over these frames rather than jumping.
                EngineLoop.Step(120);
                Assert.Equal(5, offset.localPosition.x, 2);
            }
        }
        // After dropping back behind the near marker, the offset returns to 0.
        EngineLoop.Step(120);
        Assert.Equal(0, offset.localPosition.x, 2);
    }

    [Fact]
    public void ViewportAnchorsHoldTheirObjectAtAPointOfTheUICamerasView()
    {
        Transform uiCamera = null, anchor = null;
        EngineLoop.Build(() =>
        {
            uiCamera = New("UI Camera", New(PermanentSystemLoader.PermanentSystemSceneName).transform, typeof(Camera)).transform;
            (uiCamera.position, uiCamera.GetComponent<Camera>().aspect) = (new Vector3(0, 0, -10), 2);
            anchor = New("Top Right").transform;
            anchor.gameObject.AddComponent<ViewportAnchor>().point = new Vector2(1, 1);
        });
        // At a distance of 10, a 60° view has a half height of 10 × tan 30° ≈ 5.77. The viewport
        // point (1,1) is the top-right, at twice that in x because of the 2:1 aspect.
        float halfHeight = 10 * Mathf.Tan(30 * Mathf.Deg2Rad);
        // No step has run yet: the anchor is placed when the scene is built.
        Near(new Vector3(2 * halfHeight, halfHeight, 0), anchor.position);
        uiCamera.position = new Vector3(5, 0, -10);
        EngineLoop.Step();
        // A step later, the anchor follows the camera's 5-unit move.
        Near(new Vector3(5 + 2 * halfHeight, halfHeight, 0), anchor.position);
    }

    // The level's own reactivator (local), or the networked one offline or on the server.
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void OffScreenObjectsAreSwitchedOffAndBackOnNearTheViewButStayOffOnceTheLevelIsComplete(bool networked, bool server)
    {
        if (server)
            Network.InitializeServer(4, 25000, false);
        Camera camera = null;
        GameObject enemy = null, crate = null, goal = null;
        Player player = null;
        EngineLoop.Build(() =>
        {
            camera = MainCamera(new Vector3(0, 0, -10));
            // The networked case uses the NetworkView-backed reactivator and sensors, and the
            // local case uses the local pair.
            New("Reactivator", null, networked ? new[] { typeof(NetworkView), typeof(OffScreenReactivator) } : new[] { typeof(LocalOffScreenReactivator) });
            var sensor = networked ? typeof(DeactivateOffScreen) : typeof(LocallyDeactivateOffscreen);
            enemy = New("Enemy", null, typeof(NetworkView));
            enemy.transform.position = new Vector3(40, 0, 0);
            New("Sensor", enemy.transform, sensor);
            crate = New("Crate", null, typeof(NetworkView));
            crate.transform.position = new Vector3(18, 0, 0);
            New("Sensor", crate.transform, sensor);
            goal = New("Goal", null, typeof(BoxCollider2D), typeof(TriggeredByAnyPlayer), typeof(NetworkView), typeof(LevelComplete));
            (goal.transform.position, goal.GetComponent<BoxCollider2D>().isTrigger) = (new Vector3(2, 0, 0), true);
            // The End object starts inactive. Completing the level turns it on, which shows
            // completion happened.
            goal.GetComponent<LevelComplete>().toActivate = New("End");
            goal.GetComponent<LevelComplete>().toActivate.SetActive(false);
            player = NewPlayer(Vector3.zero, typeof(Rigidbody2D));
            // A kinematic body moves by the velocity set later without falling under gravity.
            player.avatarPrefab.GetComponent<Rigidbody2D>().isKinematic = true;
        });
        EngineLoop.Step();
        EngineLoop.SendToAll("OnLoadedLevelEverywhere");
        // Switching off is not immediate: after ten frames the enemy is still on, and it is off on
        // the next frame.
        EngineLoop.Step(10);
        Assert.True(enemy.activeSelf);
        EngineLoop.Step();
        // The view reaches 11.5 to either side; the crate is within its radius (10) of it, the enemy not.
        Assert.False(enemy.activeSelf);
        Assert.True(crate.activeSelf);

        // With the camera at 35, the enemy is 5 from the centre, so it comes back on within one
        // step.
        camera.transform.position = new Vector3(35, 0, -10);
        EngineLoop.Step();
        Assert.True(enemy.activeSelf);
        camera.transform.position = new Vector3(0, 0, -10);
        EngineLoop.Step(2);
        Assert.False(enemy.activeSelf);

        // The player's avatar moves into the goal.
        player.Controlling.GetComponent<Rigidbody2D>().velocity = new Vector2(10, 0);
        for (int i = 0; i < 10; i++)
            Host.Step();
        Assert.True(goal.GetComponent<LevelComplete>().toActivate.activeSelf);
        camera.transform.position = new Vector3(35, 0, -10);
        EngineLoop.Step(5);
        // Once the level is complete, even a view right on the enemy leaves it off.
        Assert.False(enemy.activeSelf);
    }
}
