// Stand-in for the engine's ParticleSystem: holds the particles the host sets and whether it is playing; it neither
// emits nor moves particles. A system that does not loop stops playing once its duration has passed.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Loop = true;
        [SerializeField] float m_Duration = 5f;
        Particle[] particles = new Particle[0];
        float playTime;

        public int maxParticles
        {
            get { return m_MaxParticles; }
            set { m_MaxParticles = value; }
        }

        public ParticleSystemSimulationSpace simulationSpace
        {
            get { return m_SimulationSpace; }
            set { m_SimulationSpace = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float duration
        {
            get { return m_Duration; }
            set { m_Duration = value; }
        }

        public bool isPlaying { get; private set; }

        public int particleCount
        {
            get { return particles.Length; }
        }

        // A play-on-awake system starts again each time its object is enabled.
        void OnEnable()
        {
            if (playOnAwake)
                Play();
        }

        void Update()
        {
            if (isPlaying && !loop && (playTime += Time.deltaTime) >= duration)
                isPlaying = false;
        }

        public void Play(bool withChildren = true)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                system.isPlaying = true;
                system.playTime = 0f;
            }
        }

        // Alive while playing or holding particles.
        public bool IsAlive(bool withChildren = true)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                if (system.isPlaying || system.particleCount > 0)
                    return true;
            }
            return false;
        }

        // Copies as many live particles as fit and returns how many were copied.
        public int GetParticles(Particle[] particles)
        {
            int count = Mathf.Min(particles.Length, this.particles.Length);
            System.Array.Copy(this.particles, particles, count);
            return count;
        }

        // The first size particles (at most maxParticles) become the live particles.
        public void SetParticles(Particle[] particles, int size)
        {
            size = Mathf.Min(size, maxParticles);
            this.particles = new Particle[size];
            System.Array.Copy(particles, this.particles, size);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }

            public Vector3 velocity { get; set; }

            // Seconds left to live.
            public float lifetime { get; set; }

            public float size { get; set; }

            // Degrees.
            public float rotation { get; set; }

            public Color32 color { get; set; }
        }
    }
}
