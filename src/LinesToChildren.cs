using UnityEngine;

/// <summary>
/// Draws a line from this object to each of its active children every frame, like a stick
/// figure's limbs, with the LinesRenderer on this object or above it.
/// </summary>
public class LinesToChildren : MonoBehaviour
{
    public Color32 color = Color.white;
    public float thickness = 0.25f;
    public float shadowPlaneZ;

    private LinesRenderer linesRenderer;

    private void Awake()
    {
        linesRenderer = GetComponentInParent<LinesRenderer>();
    }

    private void Update()
    {
        // Line points are relative to the renderer's position.
        var origin = linesRenderer.transform.position;
        var from = transform.position - origin;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
                linesRenderer.AddLineWithShadow(from, child.position - origin, thickness, color, shadowPlaneZ);
        }
    }
}
