// Stand-in for the engine's legacy networking NetworkPlayer: a peer, by index (the server and this lone peer are 0).
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        readonly int index;

        internal NetworkPlayer(int index)
        {
            this.index = index;
        }

        // Only this machine exists: its own messages carry no address, and its external address is loopback.
        public string ipAddress
        {
            get { return string.Empty; }
        }

        public string externalIP
        {
            get { return "127.0.0.1"; }
        }

        public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs)
        {
            return lhs.index == rhs.index;
        }

        public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs)
        {
            return lhs.index != rhs.index;
        }

        public override bool Equals(object other)
        {
            return other is NetworkPlayer && ((NetworkPlayer)other).index == index;
        }

        public override int GetHashCode()
        {
            return index;
        }

        public override string ToString()
        {
            return index.ToString();
        }
    }
}
