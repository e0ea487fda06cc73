// Stand-in for the engine's ParticleSystemSimulationSpace: whether particle positions are local or world.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
    }
}
