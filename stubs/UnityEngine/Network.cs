// Stand-in for the engine's legacy Network, for a single peer: offline until the host starts a server; no other
// peer ever joins, and connecting reaches nobody.
namespace UnityEngine
{
    public sealed class Network
    {
        static int lastViewID;

        public static NetworkPeerType peerType { get; private set; }

        public static bool isServer
        {
            get { return peerType == NetworkPeerType.Server; }
        }

        public static bool isClient
        {
            get { return peerType == NetworkPeerType.Client; }
        }

        public static NetworkPlayer player
        {
            get { return new NetworkPlayer(0); }
        }

        public static NetworkPlayer[] connections
        {
            get { return new NetworkPlayer[0]; }
        }

        public static int maxConnections { get; set; }

        public static double time
        {
            get { return Time.realtimeSinceStartup; }
        }

        // Host side: this peer becomes the server and every active object gets OnServerInitialized.
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            peerType = NetworkPeerType.Server;
            maxConnections = connections;
            EngineLoop.SendToAll("OnServerInitialized");
            return NetworkConnectionError.NoError;
        }

        // No server answers: every active object gets OnFailedToConnect and this peer stays disconnected.
        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            EngineLoop.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect(int timeout = 200)
        {
            if (peerType == NetworkPeerType.Disconnected)
                return;
            // The message comes while the peer is still what it was.
            EngineLoop.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
            peerType = NetworkPeerType.Disconnected;
        }

        public static NetworkViewID AllocateViewID()
        {
            return new NetworkViewID(++lastViewID);
        }

        // Instantiate, with the views of the copy in the group and OnNetworkInstantiate sent to the copy.
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            if (peerType == NetworkPeerType.Disconnected)
            {
                Debug.LogError("Failed Network.Instantiate because we are not connected.");
                return null;
            }
            var copy = Object.Instantiate(prefab, position, rotation);
            var go = copy as GameObject ?? ((Component)copy).gameObject;
            foreach (var view in go.GetComponentsInChildren<NetworkView>(true))
            {
                if (NetworkView.Find(view.viewID) != view)
                    view.viewID = AllocateViewID();
                view.group = group;
            }
            go.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo(player, time, go.GetComponent<NetworkView>()), SendMessageOptions.DontRequireReceiver);
            return copy;
        }

        // Buffered RPCs would only reach peers that join later, and none do: nothing to remove.
        public static void RemoveRPCs(NetworkViewID viewID)
        {
        }
    }
}
