// Stand-in for the engine's SendMessageOptions: whether a message nobody receives is an error.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
