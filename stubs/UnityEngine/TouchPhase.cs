// Stand-in for the engine's TouchPhase: where a finger's touch is in its life.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }
}
