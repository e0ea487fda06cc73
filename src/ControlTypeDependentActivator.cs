/*
 * Lets the server, or an offline game, choose and activate a child object based on which control
 * types are in use. Non-clients subscribe to AllControlTypesReported, sort the reported types,
 * join them with commas, send the result to the other peers over RPC and apply it locally. Each
 * peer then activates the child whose name matches that string exactly and broadcasts
 * OnLoadedLevelEverywhere into it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

//Activates a child of this object determined by the set of consistently
//used control types.
public class ControlTypeDependentActivator : MonoBehaviour {
	void Awake () {
		if (Network.isClient)
			return;
		AllClientControlTypes.AllControlTypesReported += delegate (ReadOnlyCollection<string> usedControlTypes) {
			string[] sortedTypes = usedControlTypes.ToArray();
			// Sorting makes the child name independent of report order: types "touch" and
			// "gamepad" in either order become "gamepad,touch".
			Array.Sort (sortedTypes);
			string combined = string.Join (",", sortedTypes);
			if (NetworkUtility.Offline) {
				ReceiveControlTypes (combined);
			} else {
				GetComponent <NetworkView>().RPC ("ReceiveControlTypes", RPCMode.Others, combined);
				ReceiveControlTypes (combined);
			}
		};
	}
	/// <summary>
	/// Only accepts the string when it comes from the server, so other peers cannot choose the
	/// active child.
	/// </summary>
	[RPC] void ReceiveControlTypes (string usedControlTypes, NetworkMessageInfo info) {
		if (!NetworkUtility.IsFromServer (info))
			return;
		ReceiveControlTypes (usedControlTypes);
	}
	void ReceiveControlTypes (string usedControlTypes) {
		Transform newChild = transform.Find (usedControlTypes);
		if (newChild == null) {
			Debug.Log ("Nothing found for control types: " + usedControlTypes);
			return;
		}
		newChild.gameObject.SetActive (true);
		newChild.BroadcastMessage ("OnLoadedLevelEverywhere");
	}
}
