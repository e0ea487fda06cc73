using UnityEngine;

/// <summary>
/// Disables the Behaviour (e.g. ParticleEmitter) on Start to stop it causing lag.
/// </summary>
public class DisableBehaviourOnStart : MonoBehaviour
{
    public Behaviour behaviour;
    
    private void Start()
    {
        // Runs once, so anything that enables the behaviour again later is not undone.
        behaviour.enabled = false;
    }
}
