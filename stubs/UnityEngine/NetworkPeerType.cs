// Stand-in for the engine's legacy networking NetworkPeerType: the role of this peer.
namespace UnityEngine
{
    public enum NetworkPeerType
    {
        Disconnected = 0,
        Server = 1,
        Client = 2,
        Connecting = 3,
    }
}
