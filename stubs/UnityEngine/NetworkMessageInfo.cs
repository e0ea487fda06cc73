// Stand-in for the engine's legacy networking NetworkMessageInfo: who sent a message, when, through which view.
namespace UnityEngine
{
    public struct NetworkMessageInfo
    {
        public NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView networkView)
        {
            this.sender = sender;
            this.timestamp = timestamp;
            this.networkView = networkView;
        }

        public NetworkPlayer sender { get; }

        public double timestamp { get; }

        public NetworkView networkView { get; }
    }
}
