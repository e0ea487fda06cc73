using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out one LinesRenderer on this object per z, so lines at different depths are separate
/// meshes that are sorted apart.
/// </summary>
public class LinesRendererManager : MonoBehaviour
{
    private Dictionary<float, LinesRenderer> renderers = new Dictionary<float, LinesRenderer>();

    public LinesRenderer GetRenderer(float z)
    {
        LinesRenderer renderer;
        if (!renderers.TryGetValue(z, out renderer))
            renderers[z] = renderer = gameObject.AddComponent<LinesRenderer>();
        return renderer;
    }
}
