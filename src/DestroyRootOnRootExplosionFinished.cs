using UnityEngine;

/// <summary>
/// Destroys the root's GameObject when the root's [[Explodable]] component raises an
/// [[ExplodableComponent.ExplosionFinished]] event.
/// </summary>
/// 
/// <see cref="DestroyOnExplosionFinished"/>
public class DestroyRootOnRootExplosionFinished : MonoBehaviour
{
    private void Start()
    {
        // The root is captured once, so the handler destroys that object even if this object is
        // re-parented later.
        var root = transform.root.gameObject;
        root.GetComponent<Explodable>().ExplosionFinished += () => Destroy(root);
    }
}
