using UnityEngine;

/// <summary>
/// Removes the [[OwnerOnly]] components under this object on peers that do not own its root, and the
/// [[ServerOnly]] ones on clients. Offline every part is kept.
/// </summary>
public class RemoveOwnerAndServerOnlyParts : MonoBehaviour
{
    private void Awake()
    {
        if (NetworkUtility.Offline)
            return;

        if (!transform.root.GetComponent<NetworkView>().isMine)
        {
            foreach (OwnerOnly part in GetComponentsInChildren<OwnerOnly>(true))
                Destroy((Component)part);
        }
        if (!Network.isServer)
        {
            foreach (ServerOnly part in GetComponentsInChildren<ServerOnly>(true))
                Destroy((Component)part);
        }
    }
}
