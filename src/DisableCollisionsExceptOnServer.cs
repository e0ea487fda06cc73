using UnityEngine;

/// <summary>
/// Disable collisions on clients for this object.
/// </summary>
/// 
/// <remarks>
/// Collisions will still be done on hosts.
/// </remarks>
public class DisableCollisionsExceptOnServer : MonoBehaviour
{
    private const int disableCollisionsLayer = 28;

    private void Awake()
    {
        // Servers and offline games keep their layers; only clients move to the layer for disabled
        // collisions.
        if (NetworkUtility.Offline || Network.isServer)
            return;

        // This moves children to the same layer as the root.
        Utility.SetLayerIncludingAllChildren(transform, disableCollisionsLayer);
    }
}
