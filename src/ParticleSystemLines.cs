/*
 * Draws each live particle as a shadowed line segment through a LinesRenderer, or as a dot through
 * a DotsRenderer when its size is zero. Either renderer is optional and is warmed up for the
 * system's particle limit. In world simulation space, positions are offset by this transform's
 * position.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemLines : MonoBehaviour {
    public float lineThickness = 0.3f;
    public float fadeTime;
    public float shadowPlaneZ;

    ParticleSystem.Particle[] particles;
    ParticleSystem ps;
    LinesRenderer lr;
    DotsRenderer dr;

    private void Awake() {
        ps = GetComponent<ParticleSystem>();
        lr = GetComponent<LinesRenderer>();
        dr = GetComponent<DotsRenderer>();
    }

    private void Start() {
        var maxParticles = ps.maxParticles;
        particles = new ParticleSystem.Particle[maxParticles];
        if (lr != null)
            lr.WarmUp(maxParticles);
        if (dr != null)
            dr.WarmUp(maxParticles);
    }

    void LateUpdate() {
        var transformPosition = (Vector2)transform.position;
        var maxParticles = ps.maxParticles;
        if (maxParticles > particles.Length)
            particles = new ParticleSystem.Particle[maxParticles];
        var aliveCount = ps.GetParticles(particles);

        var shadowZ = shadowPlaneZ;
        for (var i = 0; i < aliveCount; ++i) {
            var particle = particles[i];
            Color32 color = particle.color;
            var a = Mathf.Clamp01(particle.lifetime / fadeTime);
            // Alpha fades over the last fadeTime seconds of lifetime: 0.25 s left with fadeTime
            // 0.5 gives 0.5, byte 128; a full 1 maps to 255 because 256 does not fit in a byte.
            color.a = a == 1 ? (byte)255 : (byte)(a * 256);
            Vector2 pos = particle.position;
            if (ps.simulationSpace == ParticleSystemSimulationSpace.World)
                pos -= transformPosition;

            var size = particle.size;
            if (size != 0) {
                var a1 = pos;
                var a2 = pos;
                // Negating undoes the negation in ParticleRotationFollowsVelocity, so such lines
                // lie along the velocity, size long and centred on the particle.
                var angle = -particle.rotation * Mathf.Deg2Rad;
                var halfSize = size * 0.5f;
                Vector2 offset = halfSize * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
                a1 -= offset;
                a2 += offset;
                if (lr != null)
                    lr.AddLineWithShadow(a1, a2, lineThickness, color, shadowZ);
            } else if (dr != null) {
                dr.AddDotWithShadow(pos, lineThickness, color, shadowZ);
            }
        }
    }
}
