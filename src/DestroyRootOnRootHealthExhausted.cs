using UnityEngine;

/// <summary>
/// Destroys the root's GameObject when it's [[Health]] component raises an
/// [[Health.Exhausted]] event.
/// </summary>
public class DestroyRootOnRootHealthExhausted : MonoBehaviour
{
    private void Start()
    {
        // Destroys the whole hierarchy from its root, not just the object carrying this script.
        transform.root.GetComponent<Health>().Exhausted += () => Destroy(transform.root.gameObject);
    }
}
