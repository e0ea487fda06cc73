// Stand-in for the engine's legacy networking NetworkConnectionError: the result of starting or joining a game.
namespace UnityEngine
{
    public enum NetworkConnectionError
    {
        NoError = 0,
        ConnectionFailed = 15,
    }
}
