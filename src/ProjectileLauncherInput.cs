using UnityEngine;

/// <summary>
/// What a ProjectileLauncher reads: whether to fire, and the aim direction from a point.
/// </summary>
public interface ProjectileLauncherInput
{
    bool Fire { get; }
    Vector2 RelativeAim(Vector2 origin);
}
