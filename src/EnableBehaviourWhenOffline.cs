using UnityEngine;

/// <summary>
/// Enables the Behaviour only when offline, each time this object is enabled.
/// </summary>
public class EnableBehaviourWhenOffline : MonoBehaviour
{
    public Behaviour behaviour;
    
    private void OnEnable()
    {
        // Applied on every enable, so the behaviour turns off again on each enable while a network
        // session is active.
        behaviour.enabled = NetworkUtility.Offline;
    }
}
