/*
 * This keeps a queue of inactive networked objects for each prefab and mirrors spawns and despawns
 * to other peers. Spawn reuses a queued instance or creates one through NetworkUtility, activates
 * it and sends OnSpawned. When online, it also sends an RPC so that peers move and activate the
 * view with the same ID. Despawn reverses this and returns the object to its queue. Because every
 * call goes through the static instance, Awake must run before any Spawn or Despawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkPool : MonoBehaviour {
	static NetworkPool instance;
	NetworkView networkView;
	
	Dictionary<GameObject, Queue<GameObject>> pools = new Dictionary<GameObject, Queue<GameObject>>();
	/// <summary>
	/// This maps each live object to the queue it returns to, so Despawn needs no prefab argument.
	/// </summary>
	Dictionary<GameObject, Queue<GameObject>> spawned = new Dictionary<GameObject, Queue<GameObject>>();

	Dictionary<NetworkViewID, NetworkView> remotelyPooled = new Dictionary<NetworkViewID, NetworkView>();
	Dictionary<NetworkViewID, NetworkView> remotelySpawned = new Dictionary<NetworkViewID, NetworkView>();
	
	void Awake() {
		if (instance != null)
			Debug.LogError("More than one NetworkPool exists.");
		
		instance = this;
		networkView = GetComponent<NetworkView>();
	}
	
	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
		var allPools = instance.pools;
		Queue<GameObject> pool;
		if (!allPools.TryGetValue(prefab, out pool))
			allPools[prefab] = pool = new Queue<GameObject>();
		
		GameObject g;
		if (pool.Count > 0) {
			g = pool.Dequeue();
			var tf = g.transform;
			tf.position = position;
			tf.rotation = rotation;
		} else {
			// When the queue is empty, a new instance is created, and it joins the pool only once
			// it is despawned.
			g = NetworkUtility.Instantiate(prefab, position, rotation, (int)NetworkUtility.Groups.Default);
		}
		
		g.SetActive(true);
		g.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		
		if (!NetworkUtility.Offline)
			instance.networkView.RPC("SpawnedRemotely", RPCMode.Others, g.GetComponent<NetworkView>().viewID, position, rotation);
		
		instance.spawned[g] = pool;
		return g;
	}
	
	[RPC]
	void SpawnedRemotely(NetworkViewID viewID, Vector3 position, Quaternion rotation, NetworkMessageInfo info) {
		NetworkView view;
		if (remotelyPooled.TryGetValue(viewID, out view))
            remotelyPooled.Remove(viewID);
        else
        {
        	view = NetworkView.Find(viewID);
            if (view == null)
            {
                Debug.LogError("Failed to find NetworkView for ID: " + viewID);
                return;
            }
        }

		// Messages from any peer other than the view's owner are ignored.
		if (view.owner != info.sender)
			return;
		
		var tr = view.transform;
		tr.position = position;
		tr.rotation = rotation;
		
		var g = view.gameObject;
		g.SetActive(true);
		g.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		
		remotelySpawned[viewID] = view;
	}

	public static void Despawn(GameObject go)
	{
	    Dictionary<GameObject, Queue<GameObject>> allSpawned = instance.spawned;
		Queue<GameObject> pool;
		// Objects that were not spawned here, or were already despawned, return early, so a second
		// Despawn of the same object does nothing.
		if (!allSpawned.TryGetValue(go, out pool))
			return;

		go.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
		go.SetActive(false);
		allSpawned.Remove(go);
		
		pool.Enqueue(go);

		if (!NetworkUtility.Offline)
			instance.networkView.RPC("DespawnedRemotely", RPCMode.Others, go.GetComponent<NetworkView>().viewID);
	}

	[RPC]
	void DespawnedRemotely(NetworkViewID viewID, NetworkMessageInfo info) {
		NetworkView view;
		if (remotelySpawned.TryGetValue(viewID, out view))
            remotelySpawned.Remove(viewID);
        else
        {
            Debug.LogError("Failed to find local entry for remotely despawned ID: " + viewID);
            return;
        }

		if (view.owner != info.sender)
			return;
		
		var g = view.gameObject;
		g.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
		g.SetActive(false);
		
		// Remembering the view by its ID lets the next SpawnedRemotely call reuse it without
		// NetworkView.Find.
		remotelyPooled[viewID] = view;
	}
}
