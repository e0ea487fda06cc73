// Stand-in for the engine's legacy networking NetworkDisconnection: why a connection ended.
namespace UnityEngine
{
    public enum NetworkDisconnection
    {
        Disconnected = 19,
        LostConnection = 20,
    }
}
