// Stand-in for the engine's legacy networking NetworkViewID: the number that names a NetworkView on every peer.
namespace UnityEngine
{
    public struct NetworkViewID
    {
        // 0, the default, is unassigned; allocated ids count up from 1.
        readonly int id;

        internal NetworkViewID(int id)
        {
            this.id = id;
        }

        public static NetworkViewID unassigned
        {
            get { return default(NetworkViewID); }
        }

        internal int Id
        {
            get { return id; }
        }

        public static bool operator ==(NetworkViewID lhs, NetworkViewID rhs)
        {
            return lhs.id == rhs.id;
        }

        public static bool operator !=(NetworkViewID lhs, NetworkViewID rhs)
        {
            return lhs.id != rhs.id;
        }

        public override bool Equals(object other)
        {
            return other is NetworkViewID && ((NetworkViewID)other).id == id;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return "ViewID " + id;
        }
    }
}
