/*
 * Keeps deactivated objects off until they come within reach of what any client's camera sees,
 * then turns them back on. Every peer reports its camera bounds each frame, each receiver stores
 * one entry per sender, and the union of those entries decides visibility. Deactivate queues an
 * object with its position and radius and hides it. Update reactivates queued entries that are on
 * screen, locally when offline or on every peer through RPCs. Reporting and reactivation stop once
 * the level completes.
 */
using System.Collections.Generic;
using UnityEngine;

public class OffScreenReactivator : MonoBehaviour {
    struct OffScreenGameObject {
        public GameObject gameObject;
        public float radius;
        public Vector2 position;
        public OffScreenGameObject(GameObject gameObject, float radius, Vector2 position) {
            this.gameObject = gameObject;
            this.radius = radius;
            this.position = position;
        }
    }

    struct NetworkPlayerAndBounds {
        public NetworkPlayer client;
        public Bounds bounds;
    }

    static OffScreenReactivator instance = null;
    /// <summary>
    /// Relies on the single instance set in Awake, and returns early once that instance has nulled
    /// its list in OnDestroy. Online, the object must carry a NetworkView, whose ID is sent to the
    /// other peers and also recorded locally so Reactivate can find it.
    /// </summary>
    static public void Deactivate(GameObject gameObject, float radius, Vector3 position) {
        var instanceObjects = instance.objects;
        if (instanceObjects == null)
            return;
        instanceObjects.Add(new OffScreenGameObject(gameObject, radius, position));
        if (NetworkUtility.Offline) {
            gameObject.SetActive(false);
        } else {
            var nv = gameObject.GetComponent<NetworkView>();
            var viewID = nv.viewID;
            instance.networkView.RPC("Deactivate", RPCMode.Others, viewID);
            instance.Deactivate(nv, viewID);
        }
    }

    NetworkView networkView;
    bool levelFinished;
    /// <summary>
    /// Nullable entries let Update blank out reactivated objects in place while iterating; only a
    /// trailing run of blanks is trimmed.
    /// </summary>
    List<OffScreenGameObject?> objects = new List<OffScreenGameObject?>();

    void Awake() {
        instance = this;
        networkView = GetComponent<NetworkView>();
        LevelComplete.Complete += LevelCompleted;
    }

    void LevelCompleted() {
        levelFinished = true;
    }

    List<NetworkPlayerAndBounds> clientCameraBounds = new List<NetworkPlayerAndBounds>(4);
    Bounds allClientBounds;
    void Update() {
        if (levelFinished) return;

        var bounds = LocalOffScreenReactivator.CameraBounds;
        if (NetworkUtility.Offline) {
            ReceiveBounds(Network.player, bounds);
        } else {
            // RPCMode.All includes this peer, so the local bounds reach clientCameraBounds through
            // the same RPC path as remote ones.
            networkView.RPC("ReceiveBounds", RPCMode.All, bounds.center, bounds.size);
        }
        var count = clientCameraBounds.Count;
        if (count > 0) {
            allClientBounds = clientCameraBounds[0].bounds;
            for (var i = 1; i < count; ++i)
                allClientBounds.Encapsulate(clientCameraBounds[i].bounds);
        }

        var objectsCount = objects.Count;
        // Tracks where the trailing run of empty entries starts; any entry that is still waiting
        // resets it.
        var firstEmptyIndex = -1;
        for (var i = 0; i < objectsCount; ++i) {
            var nullableObject = objects[i];
            if (!nullableObject.HasValue) {
                if (firstEmptyIndex == -1)
                    firstEmptyIndex = i;
            } else {
                firstEmptyIndex = -1;
                var ogo = nullableObject.Value;
                if (IsOnScreen(ogo.position, ogo.radius)) {
                    var go = ogo.gameObject;
                    if (NetworkUtility.Offline) {
                        go.SetActive(true);
                    } else {
                        var viewID = go.GetComponent<NetworkView>().viewID;
                        networkView.RPC("Reactivate", RPCMode.Others, viewID);
                        Reactivate(viewID);
                    }
                    objects[i] = null;
                    if (firstEmptyIndex == -1)
                        firstEmptyIndex = i;
                }
            }
        }
        // Example: [A, empty, B, empty, empty] with B reactivated ends with index 2, so
        // RemoveRange(2, 3) leaves [A, empty].
        if (firstEmptyIndex != -1)
            objects.RemoveRange(firstEmptyIndex, objectsCount - firstEmptyIndex);
    }

    public static bool IsOnScreen(Vector2 position, float radius) {
        var bounds = instance.allClientBounds;
        if (bounds.Contains(position)) return true;
        // Also counts a circle touching the box: with radius 2, a point 1.5 outside gives 2.25 <
        // 4, so it is on screen.
        return bounds.SqrDistance(position) < radius * radius;
    }

    [RPC]
    void ReceiveBounds(Vector3 center, Vector3 size, NetworkMessageInfo info) {
        ReceiveBounds(info.sender, new Bounds(center, size));
    }

    /// <summary>
    /// Keeps one entry per client: a new report replaces that client's earlier bounds, otherwise it
    /// is appended.
    /// </summary>
    void ReceiveBounds(NetworkPlayer client, Bounds bounds) {
        var toAdd = new NetworkPlayerAndBounds {
            client = client,
            bounds = bounds,
        };
        var clientCount = clientCameraBounds.Count;
        for (var i = 0; i < clientCount; ++i) {
            var clientAndBounds = clientCameraBounds[i];
            if (clientAndBounds.client == client) {
                clientCameraBounds[i] = toAdd;
                return;
            }
        }
        clientCameraBounds.Add(toAdd);
    }

    void OnDestroy() {
        objects.Clear();
        objects = null;
        LevelComplete.Complete -= LevelCompleted;
    }

    Dictionary<NetworkViewID, NetworkView> deactivated = new Dictionary<NetworkViewID, NetworkView>();
    [RPC]
    void Deactivate(NetworkViewID viewID, NetworkMessageInfo info) {
        var nv = NetworkView.Find(viewID);
        // Accepts the request only from this peer or from the view's owner.
        if (!(NetworkUtility.SentBySelf(info) || nv.owner == info.sender))
            return;
        Deactivate(nv, viewID);
    }

    void Deactivate(NetworkView nv, NetworkViewID viewID) {
        nv.gameObject.SetActive(false);
        deactivated[viewID] = nv;
    }

    [RPC]
    void Reactivate(NetworkViewID viewID, NetworkMessageInfo info) {
        NetworkView nv;
        // Unknown IDs are ignored, so an object is only reactivated if this peer recorded its
        // deactivation.
        if (!deactivated.TryGetValue(viewID, out nv))
            return;
        if (!(NetworkUtility.SentBySelf(info) || nv.owner == info.sender))
            return;
        Reactivate(nv, viewID);
    }

    void Reactivate(NetworkViewID viewID) {
        NetworkView nv;
        if (!deactivated.TryGetValue(viewID, out nv))
            return;
        Reactivate(nv, viewID);
    }

    void Reactivate(NetworkView nv, NetworkViewID viewID) {
        nv.gameObject.SetActive(true);
        deactivated.Remove(viewID);
    }

    void OnPlayerDisconnected(NetworkPlayer disconnectedPlayer) {
        // Every peer drops all stored bounds; while the level runs, the remaining clients refill
        // the list with their next per-frame RPCs.
        networkView.RPC("ClientDisconnected", RPCMode.All);
    }

    [RPC]
    void ClientDisconnected() {
        clientCameraBounds.Clear();
    }
}
