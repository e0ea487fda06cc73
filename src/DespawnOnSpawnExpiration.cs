using UnityEngine;

/// <summary>
/// Despawns the object this script is attached to, using the network.
/// Used to despawn objects after a spawn expiration.
/// </summary>
public class DespawnOnSpawnExpiration : MonoBehaviour, OwnerOnly
{
    /// <summary>
    /// The handler is registered only where this peer owns the root's network view, or when there
    /// is no network session, so one peer despawns the object.
    /// </summary>
    private void Start()
    {
        if (NetworkUtility.Offline || transform.root.GetComponent<NetworkView>().isMine)
            GetComponent<SpawnExpiration>().Expired += (() => NetworkPool.Despawn(gameObject));
    }
}
