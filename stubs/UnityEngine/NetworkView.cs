// Stand-in for the engine's legacy NetworkView: a view id (allocated on Awake, unique, found with Find), owned by
// this lone peer, and RPCs that reach the [RPC] methods on this object when they are meant for this peer.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class NetworkView : Behaviour
    {
        static readonly Dictionary<NetworkViewID, NetworkView> views = new Dictionary<NetworkViewID, NetworkView>();

        [SerializeField] Component m_Observed;
        NetworkViewID id;

        public NetworkViewID viewID
        {
            get { return id; }
            set
            {
                NetworkView registered;
                if (views.TryGetValue(id, out registered) && registered == this)
                    views.Remove(id);
                id = value;
                if (value != NetworkViewID.unassigned)
                    views[value] = this;
            }
        }

        public Component observed
        {
            get { return m_Observed; }
            set { m_Observed = value; }
        }

        public int group { get; set; }

        // Every view here was allocated by this peer.
        public bool isMine
        {
            get { return true; }
        }

        public NetworkPlayer owner
        {
            get { return Network.player; }
        }

        // A copy made by Instantiate carries the original's id until it gets its own here.
        void Awake()
        {
            if (Find(viewID) != this)
                viewID = Network.AllocateViewID();
        }

        void OnDestroy()
        {
            viewID = NetworkViewID.unassigned;
        }

        public static NetworkView Find(NetworkViewID viewID)
        {
            NetworkView view;
            return views.TryGetValue(viewID, out view) && view != null ? view : null;
        }

        // All, AllBuffered and Server (this peer is the server) run here; Others and OthersBuffered reach nobody.
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (Network.peerType == NetworkPeerType.Disconnected)
                Debug.LogError("Can't send RPC function since no connection was started.");
            else if (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server)
                Invoke(name, args);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            if (Network.peerType == NetworkPeerType.Disconnected)
                Debug.LogError("Can't send RPC function since no connection was started.");
            else if (target == Network.player)
                Invoke(name, args);
        }

        // Calls the [RPC] method of that name on every script of this object, adding a NetworkMessageInfo from this
        // peer when the method takes one after the arguments.
        void Invoke(string name, object[] args)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var info = new NetworkMessageInfo(Network.player, Network.time, this);
            bool found = false;
            foreach (var script in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = null;
                for (var type = script.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = System.Array.Find(type.GetMethods(flags), m => m.Name == name && m.IsDefined(typeof(RPC), false));
                if (method == null)
                    continue;
                found = true;
                var parameters = method.GetParameters();
                var callArgs = args;
                if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(NetworkMessageInfo))
                {
                    callArgs = new object[args.Length + 1];
                    args.CopyTo(callArgs, 0);
                    callArgs[args.Length] = info;
                }
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
            }
            if (!found)
                Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
        }
    }
}
