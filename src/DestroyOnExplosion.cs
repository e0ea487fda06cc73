using UnityEngine;

/// <summary>
/// Destroys the GameObject if the Explodable component raises an [[Exploded]] event.
/// </summary>
public class DestroyOnExplosion : MonoBehaviour
{
    private void Awake()
    {
        // Subscribed in Awake so an explosion raised before Start still destroys the object.
        GetComponent<Explodable>().Exploded += () => Destroy(gameObject);
    }
}
