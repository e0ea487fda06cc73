using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scenes;

// The game's use of outside code through its stand-ins: shapes filled through Poly2Tri and bordered through
// ClipperLib, and 2D Toolkit sprites tinted by the game's components.
public class OutsideCodeTests : QuietGameTest
{
    // A square centred on the collider's offset: its inside opaque, a ring one texel wide (two for shadows) fading
    // out around it, every triangle facing the camera and none larger than the limit, so large shapes are split.
    [Theory]
    [InlineData(2, false)]
    [InlineData(2, true)]
    [InlineData(60, false)]
    public void PolygonColliderRendererFillsTheShapeAndFadesABorderRingAroundIt(float side, bool isShadow)
    {
        var ground = New("Ground", null, typeof(PolygonCollider2D));
        ground.transform.position = new Vector3(3, 0, 0);
        var polygon = ground.GetComponent<PolygonCollider2D>();
        polygon.pathCount = 1;
        float h = side / 2;
        polygon.SetPath(0, new[] { new Vector2(-h, -h - 1), new Vector2(h, -h - 1), new Vector2(h, h - 1), new Vector2(-h, h - 1) });
        polygon.offset = new Vector2(0, 1);
        var renderer = ground.AddComponent<PolygonColliderRenderer>();
        renderer.isShadow = isShadow;
        renderer.material = new Material(Shader.Find("Ground"));
        EngineLoop.Step();

        var mesh = DrawingCameraTests.Meshes("PolygonColliderRenderer", ground.transform.position).Single();
        float ring = (isShadow ? 2 : 1) / 32f;
        var triangles = DrawingCameraTests.Triangles(mesh);
        Assert.Equal(side * side, triangles.Where(t => t.opaque == 3).Sum(t => t.area), 2);
        Assert.Equal((side + 2 * ring) * (side + 2 * ring) - side * side, triangles.Where(t => t.opaque < 3).Sum(t => t.area), 3);
        Assert.All(triangles, t => Assert.InRange(t.area, 1e-6f, 600));
        var colors = mesh.colors32;
        var vertices = mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            float distance = Mathf.Max(Mathf.Abs(vertices[i].x), Mathf.Abs(vertices[i].y));
            if (colors[i].a == 255)
                Assert.True(distance <= h + 1e-4f);
            else
                Assert.Equal(h + ring, distance, 3);
        }
        Assert.All(mesh.normals, n => Assert.Equal(Vector3.back, n));
        Assert.Equal(vertices.Select(v => (Vector2)v), mesh.uv);
        Assert.Same(renderer.material, Resources.FindObjectsOfTypeAll<MeshRenderer>().Single(r => r.gameObject.name == "PolygonColliderRenderer").sharedMaterial);
    }

    [Fact]
    public void VehiclePartsTakeTheColourOfThePlayerControllingThemAndTurnWhiteWhenLeft()
    {
        var player = New("Player", null, typeof(NetworkView), typeof(Player)).GetComponent<Player>();
        player.SetPlayerDetails(0, 0, new CharacterColors(new Color(0, 1, 0)));
        GameObject cannon = null, gunner = null;
        EngineLoop.Build(() =>
        {
            cannon = New("Cannon", null, typeof(CannonColor));
            New("Barrel", New("Mount", cannon.transform).transform, typeof(tk2dSprite));
            gunner = New("Gunner", null, typeof(HelicopterGunnerColor));
            New("Rocket Launcher", gunner.transform, typeof(tk2dSprite));
        });

        // ControlSlot sends these as its controller changes.
        foreach (var seat in new[] { cannon, gunner })
        {
            var sprite = seat.GetComponentInChildren<tk2dSprite>();
            seat.SendMessage("SetController", player.gameObject);
            Assert.Equal(new Color(0, 1, 0), sprite.color);
            seat.SendMessage("ClearController");
            Assert.Equal(Color.white, sprite.color);
        }
    }
}
