/*
 * Each late update turns every live particle to face along its velocity, reading and writing the
 * particles through a buffer that grows if the system's particle limit rises.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleRotationFollowsVelocity : MonoBehaviour {
    ParticleSystem ps;
    ParticleSystem.Particle[] particles;

    void Awake() {
        ps = GetComponent<ParticleSystem>();
        particles = new ParticleSystem.Particle[ps.maxParticles];
    }

    void LateUpdate() {
        var maxParticles = ps.maxParticles;
        if (maxParticles > particles.Length)
            particles = new ParticleSystem.Particle[maxParticles];
        var aliveCount = ps.GetParticles(particles);
        for (var i = 0; i < aliveCount; ++i) {
            var particle = particles[i];
            var v = particle.velocity;
            // Velocity (0, 1) gives Atan2 90°, stored as -90.
            particle.rotation = -Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
            particles[i] = particle;
        }
        ps.SetParticles(particles, aliveCount);
    }
}
