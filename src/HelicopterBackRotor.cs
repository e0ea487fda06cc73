/*
 * Draws a spinning two-blade rotor each frame as lines through the centre using the required
 * LinesRenderer, turning angularVelocity degrees per second.
 */
using UnityEngine;

[RequireComponent(typeof(LinesRenderer))]
public class HelicopterBackRotor : MonoBehaviour
{
    public float angularVelocity = 360f * 2f;
    public float radius = 1f;
    public float lineThickness = 0.25f;
    public Color32 color = Color.gray;
    private float angle;
    private LinesRenderer lr;

    void Awake()
    {
        lr = GetComponent<LinesRenderer>();
    }

    void Update()
    {
        // The default of 720 degrees per second is two turns a second; the angle is stored in
        // radians.
        angle += angularVelocity * Mathf.Deg2Rad * Time.deltaTime;
        var bladeAngle = angle;
        for (int i = 0, count = 2; i < count; i += 1) {
            var point = radius * new Vector3(Mathf.Cos(bladeAngle), Mathf.Sin(bladeAngle), 0);
            lr.AddLineWithShadow(point, -point, lineThickness, color);
            bladeAngle += Mathf.PI / 2f; // 90 degrees
        }
    }
}
