/*
 * Draws a four-bladed top rotor as flat lines each frame, using the transform's local XZ plane as
 * the rotor disk. The shared angle advances each Update, each blade tip is projected onto the
 * screen at the hub's view depth, and a line from the hub to that tip goes to a near or far
 * renderer with a shadow.
 */
using UnityEngine;

[RequireComponent(typeof(LinesRendererManager))]
public class HelicopterTopRotor : MonoBehaviour
{
    public float angularVelocity = 720; // degrees per second
    public float radius = 1;
    public float lineThickness = 0.25f;
    public Color32 color = Color.gray;
    public float shadowPlaneZ;

    const float foregroundBladesZ = -0.1f;
    const float backgroundBladesZ = 0;

    /// <summary>
    /// Rotation in radians, added to every Update and never wrapped.
    /// </summary>
    float angle;

    Camera camera;
    LinesRenderer foregroundLR, backgroundLR;

    void Awake()
    {
        camera = Camera.main;
        var lrm = GetComponent<LinesRendererManager>();
        // Two depth-keyed renderers let near-side blades draw over far-side ones.
        foregroundLR = lrm.GetRenderer(foregroundBladesZ);
        backgroundLR = lrm.GetRenderer(backgroundBladesZ);
    }

    void Update()
    {
        var myTransform = transform;
        var pos = myTransform.position;
        angle += angularVelocity * Mathf.Deg2Rad * Time.deltaTime;
        float angle0 = angle;
        // Distance from the camera to the hub. Each tip is re-projected at this depth, so the
        // blades lie flat at the hub's distance.
        float viewZ = camera.WorldToViewportPoint(pos).z;
        for (int i = 0; i < 4; i++)
        {
            var bladeLocalPos = radius * new Vector3(Mathf.Cos(angle0), 0, Mathf.Sin(angle0));
            var bladePos = myTransform.TransformPoint(bladeLocalPos);
            var bladePushPos = camera.WorldToViewportPoint(bladePos);
            var pushedBladePos = camera.ViewportToWorldPoint(new Vector3(bladePushPos.x, bladePushPos.y, viewZ));
            var pushedBladeRelativePos = pushedBladePos - pos;

            // Tips with negative local z count as near-side blades.
            bool foreground = bladeLocalPos.z < 0;
            float z = foreground ? foregroundBladesZ : backgroundBladesZ;
            (foreground ? foregroundLR : backgroundLR).AddLineWithShadow(
                new Vector3(0, 0, z),
                new Vector3(pushedBladeRelativePos.x, pushedBladeRelativePos.y, z),
                lineThickness, color,
                shadowPlaneZ);
            // A quarter turn per blade; from angle 0 the tips sit at 0, π/2, π and 3π/2.
            angle0 += Mathf.PI / 2;
        }
    }
}
