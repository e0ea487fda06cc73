// Stand-in for the engine's ForceMode2D: a force acts over the fixed step, an impulse at once.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }
}
