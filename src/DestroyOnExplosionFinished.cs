using UnityEngine;

/// <summary>
/// Destroys this GameObject when the [[Explodable]] component raises an
/// [[ExplodableComponent.ExplosionFinished]] event.
/// </summary>
public class DestroyOnExplosionFinished : MonoBehaviour
{
    /// <summary>
    /// Destroys only after the explosion has finished, not when it starts, so the explosion's own
    /// effects can run out first.
    /// </summary>
    private void Start()
    {
        GetComponent<Explodable>().ExplosionFinished += Finished;
    }

    private void Finished()
    {
        Destroy(gameObject);
    }
}
