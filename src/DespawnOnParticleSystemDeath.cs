/*
 * Each frame, despawns this object through NetworkPool once its own particle system, ignoring
 * children, is no longer alive.
 */
using UnityEngine;

public class DespawnOnParticleSystemDeath : MonoBehaviour
{
	private ParticleSystem particleSystem;

	void Awake()
	{
		particleSystem = GetComponent<ParticleSystem>();
	}

	void Update()
	{
		if (!particleSystem.IsAlive(false))
			NetworkPool.Despawn(gameObject);
	}
}
