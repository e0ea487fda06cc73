using System;
using System.Collections.Generic;
using UnityEngine;

//A slot in which a gameobject can be controlled over the network.
//This might be a ship, the launcher, or whatever - something that
//is a control slot and can be controlled. The name control is used
//to avoid colliding with "slot" in the unity sense (which this can
//also be, if desired).
//
//As well as handling the particulars of network communication, this
//also allows you to control whether control can be taken, using
//eligibility checkers and the slot's CanBeControlledBy function.
[ExecuteInEditMode]
public class ControlSlot : MonoBehaviour
{
	public interface EligibilityChecker {
		//Returns true if the player may take control of the slot.
		bool CanControl(GameObject player, ControlSlot slot);
	}

	/// <summary>
	/// An exclusive slot goes in the static controllers map, so a player holds at most one
	/// exclusive slot there. Non-exclusive slots go into a per-player list instead.
	/// </summary>
	public bool exclusive = true;
	public float controlRadius = 10f;
	/// <summary>
	/// Keeps each NetworkView under the ID it had when first looked up, so it can still be found
	/// after ServerChangeNetworkViewID has given it a new ID.
	/// </summary>
	private Dictionary<NetworkViewID, NetworkView> oldNetworkViewIDs = new Dictionary<NetworkViewID, NetworkView>();

	public bool controllerTakesOwnership;
	public Transform ownershipTransferRoot;
	public Highlight highlight;

	private GameObject controller;
	private NetworkPlayer networkPlayer;
	private NetworkView networkViewIDChangeNV;
	private NetworkView controlNV;
	private NetworkView ownershipNV;
	/// <summary>
	/// Stored squared so distance checks can use sqrMagnitude without a square root; a radius of 10
	/// gives 100.
	/// </summary>
	private float controlRadiusSqr;

	private static Dictionary<GameObject, ControlSlot> controllers = new Dictionary<GameObject, ControlSlot>();
	private static Dictionary<GameObject, List<ControlSlot>> nonExclusiveControllers = new Dictionary<GameObject, List<ControlSlot>>();
	public static ControlSlot GetControlSlotControlledBy (GameObject player) {
		if (player == null)
			return null;
		ControlSlot result;
		controllers.TryGetValue (player, out result);
		return result;
	}
	/// <summary>
	/// Creates and stores an empty list the first time a player is seen, so callers can add or
	/// remove without a null check. A null player throws, since Dictionary keys cannot be null.
	/// </summary>
	public static List<ControlSlot> GetNonExclusiveControlSlotsControlledBy (GameObject player) {
		List<ControlSlot> result;
		if (!nonExclusiveControllers.TryGetValue (player, out result)) {
			result = new List<ControlSlot>();
			nonExclusiveControllers [player] = result;
		}
		return result;
	}

	void Awake () {
		controllerTakesOwnership = false;

		if (ownershipTransferRoot == null)
			ownershipTransferRoot = transform.root;

		// The first NetworkView that observes nothing becomes controlNV and the second becomes
		// networkViewIDChangeNV. Views that observe a component are skipped.
		foreach (var nv in GetComponents<NetworkView>()) {
			if (nv.observed == null) {//observed == null implies no NetworkViewID to change
				if (controlNV == null)
					controlNV = nv;
				else {
					networkViewIDChangeNV = nv;
					break;
				}
			}
		}
		// ownershipNV is the first view on the root that is neither of the two control views.
		foreach (var nv in ownershipTransferRoot.GetComponents<NetworkView>()) {
			if (nv != controlNV && nv != networkViewIDChangeNV) {
				ownershipNV = nv;
				break;
			}
		}
		// Without a third view, ownership falls back to controlNV, so Owner reports the control
		// view's owner.
		if (ownershipNV == null) {
			if (controllerTakesOwnership)
				throw new InvalidOperationException ("Ownership transfer requires three NetworkViews");
			else
				ownershipNV = controlNV;
		}
		// Moves the ID-change view into its own network group.
		if (networkViewIDChangeNV != null)
			networkViewIDChangeNV.group = (int)NetworkUtility.Groups.NetworkViewIDChange;

		UpdateControlRadius();
	}

	private void UpdateControlRadius() {
		controlRadiusSqr = controlRadius * controlRadius;
		if (highlight != null)
			highlight.SetControlRadius (controlRadius);
	}

	public void AddEligibilityChecker (EligibilityChecker checker) {
		eligibilityCheckers.Add (checker);
	}

	private List<EligibilityChecker> eligibilityCheckers = new List<EligibilityChecker> (0);
	/// <summary>
	/// Removes the exclusive entry only if it still points at this slot, so a newer slot for the
	/// same player keeps its entry.
	/// </summary>
	void OnDestroy () {
		if (controller != null) {
			ControlSlot currentControlSlot;
			if (exclusive) {
				if (controllers.TryGetValue (controller, out currentControlSlot) && currentControlSlot == this)
					controllers.Remove (controller);
			} else
				GetNonExclusiveControlSlotsControlledBy (controller).Remove (this);
		}
	}

	/// <summary>
	/// Network transfers requests for control of this slot to the current slot owner, which is in charge of denying or accepting this.
	/// </summary>
	/// <param name="player">The player we receive control from.</param>
	public void SendRequestForControlFrom (GameObject player) {
		// An inactive slot is refused before any network traffic is sent.
		if (!gameObject.activeInHierarchy) {
			ControlRequestDenied();
			return;
		}
		// Online, the owner of ownershipNV decides. That is done locally if this peer is the owner
		// and by RPC otherwise. Ownership is taken at once, without waiting for the answer.
		if (!NetworkUtility.Offline) {
			var owner = ownershipNV.owner;
			NetworkViewID playerID = player.GetComponent<NetworkView>().viewID;
			if (owner == Network.player) {
				RequestControlFrom (playerID);
			} else {
				controlNV.RPC ("RequestControlFrom", owner, playerID);
			}
			if (controllerTakesOwnership)
				TakeOwnership (player);
		}
		else if (CanBeControlledBy (player)) {
			SendSetControllerMessage (player, true);
		} else {
			ControlRequestDenied();
		}
	}
	/// <summary>
	/// Ignores requests for an unknown player view, and requests not sent by that view's owner, so
	/// a peer cannot ask on behalf of another peer's player.
	/// </summary>
	[RPC]
	void RequestControlFrom (NetworkViewID playerNetworkViewID, NetworkMessageInfo info) {
		var playerNetworkView = NetworkView.Find (playerNetworkViewID);
		if (playerNetworkView == null)
			return;
		if (!NetworkUtility.IsFromOwner (info, playerNetworkView))
			return;
		RequestControlFrom (playerNetworkViewID);
	}
	/// <summary>
	/// Runs on the slot owner. Acceptance is sent AllBuffered so peers joining later also learn the
	/// controller; a denial goes only to the player's owner.
	/// </summary>
	void RequestControlFrom (NetworkViewID playerNetworkViewID) {
		var player = NetworkView.Find (playerNetworkViewID);
		if (gameObject.activeInHierarchy && CanBeControlledBy (player.gameObject)) {
			controlNV.RPC ("NowControlledBy", RPCMode.AllBuffered, playerNetworkViewID);
		} else {
			var playerNetworkPlayer = player.owner;
			if (playerNetworkPlayer == Network.player)
				ControlRequestDenied();
			else
				controlNV.RPC ("ControlRequestDenied", playerNetworkPlayer);
		}
	}

	/// <summary>
	/// Gets a value indicating whether this slot is available for control by a player.
	/// </summary>
	/// <value><c>true</c> if slot is available; otherwise, <c>false</c>.</value>
	public bool AvailableForControl { get { return !controller; } }

	/// <summary>
	/// Determines whether this slot is close enough for control by a player at the specified using playerPosition.
	/// </summary>
	/// <returns><c>true</c> if the slot is close enough for control by a player at the specified playerPosition; otherwise, <c>false</c>.</returns>
	public bool CloseEnoughForControlByPlayerAt (Vector3 playerPosition) {
		// Measured from the highlight when there is one, so the radius matches what is drawn.
		var highlightTransform = highlight != null ? highlight.transform : transform;
		var difference = highlightTransform.position - playerPosition;
		float sqrDistance = difference.sqrMagnitude;
		return sqrDistance <= controlRadiusSqr;
	}
	
	/// <summary>
	/// The current controller stays eligible. A player already in an exclusive slot must have that
	/// slot within this radius. Every checker must agree, and an empty list allows control.
	/// </summary>
	public bool CanBeControlledBy (GameObject player) {
		if (!AvailableForControl && controller != player)
			return false;
		var oldControlSlot = ControlSlot.GetControlSlotControlledBy (player);
		if (oldControlSlot != null && !CloseEnoughForControlByPlayerAt (oldControlSlot.transform.position))
			return false;
		for (int i=0, iend=eligibilityCheckers.Count; i<iend; ++i)
			if (!eligibilityCheckers[i].CanControl (player, this))
				return false;
		return true;
	}
	[RPC]
	void NowControlledBy (NetworkViewID playerNetworkViewID) {
		var player = NetworkView.Find (playerNetworkViewID);
		// Every peer records the controller, but only on the player's owner is it treated as self.
		SendSetControllerMessage (player.gameObject, player.owner == Network.player);
	}
	[RPC]
	void ControlRequestDenied () {
		Debug.Log ("Control request denied");
	}

	/// <summary>
	/// Sends a player the SetControlled message (or RelinquishControlExceptFor for an exclusive slot taken on the local client)
	/// and records the player as this slot's controller.
	/// </summary>
	/// <param name="player">The player to receive control of the slot.</param>
	void SendSetControllerMessage (GameObject player, bool self) {
		// On the controlling peer, an exclusive slot makes the player release its other slots
		// except this one. In every other case only SetControlled is sent.
		if (self && exclusive)
			player.SendMessage ("RelinquishControlExceptFor", gameObject);
		else
			player.SendMessage ("SetControlled", gameObject);
		
		controller = player;
		networkPlayer = player.GetComponent <NetworkView>().owner;
		
		if (exclusive)
			controllers [player] = this;
		else
			GetNonExclusiveControlSlotsControlledBy (player).Add (this);
		
		SendMessage ("SetController", player);
	}

	/* SERVER SYNCED SCENE OBJECT OWNERSHIP TRANSFER FOR COLONIST CONTROL */
	/// <summary>
	/// Transfers and changes the ownership of all NetworkViews in ownershipTransferRoot except for control Network Views.
	/// Ownership changes take effect on the server, including ownership and NetworkViewID syncs.
	/// Does nothing offline.
	/// </summary>
	void TakeOwnership (GameObject player) {
		if (NetworkUtility.Offline)
			return;
		// On the server only the current controller may take ownership. After ClearController,
		// Controller is null, so TakeOwnership(null) also passes.
		if (Network.isServer) {
			if (Controller != player)
				return;
		}
		NetworkViewID forController = player != null ? player.GetComponent <NetworkView>().viewID : new NetworkViewID();
		foreach (var nv in ownershipTransferRoot.GetComponents<NetworkView>()) {
			var currentID = nv.viewID;
			if (nv == controlNV || nv == networkViewIDChangeNV)
				continue;
			// Every view on the root except the two control views gets a fresh ID. The server
			// applies it directly; a client asks the server.
			NetworkViewID newID = Network.AllocateViewID();
			if (Network.isServer) {
				ServerChangeNetworkViewID (currentID, newID);
			} else {
				//Note that nv packets will still be sent on the old group.
				networkViewIDChangeNV.RPC ("ServerChangeNetworkViewID", RPCMode.Server, currentID, newID, forController);
			}
		}
	}
	[RPC]
	void ServerChangeNetworkViewID (NetworkViewID currentID, NetworkViewID newID, NetworkViewID forControllerNetworkViewID, NetworkMessageInfo info) {
		var controlNetworkView = NetworkView.Find (forControllerNetworkViewID);
		//The following checks don't detect a spoofed message, but it might be occasionally useful.
		if (controlNetworkView == null)
			return;
		if (info.sender != controlNetworkView.owner)
			return;
		if (controlNetworkView.gameObject != Controller)
			return;
		ServerChangeNetworkViewID (currentID, newID);
	}
	void ServerChangeNetworkViewID (NetworkViewID currentID, NetworkViewID newID) {
		GetCurrentOrOldNetworkView (currentID).viewID = newID;
		// Buffered RPCs under the old ID are dropped; the change itself is buffered so late
		// joiners replay it.
		Network.RemoveRPCs (currentID);
		networkViewIDChangeNV.RPC ("ChangeNetworkViewID", RPCMode.AllBuffered, currentID, newID);
	}
	[RPC]
	void ChangeNetworkViewID (NetworkViewID currentID, NetworkViewID newID) {
		if (Network.isServer)//Server already changed the NetworkViewID.
			return;
		GetCurrentOrOldNetworkView (currentID).viewID = newID;
	}

	/// <summary>
	/// The first lookup result for an ID is stored, even a null one, and later calls return that
	/// stored result.
	/// </summary>
	private NetworkView GetCurrentOrOldNetworkView (NetworkViewID id) {
		NetworkView result;
		if (!oldNetworkViewIDs.TryGetValue (id, out result)) {
			result = NetworkView.Find (id);
			oldNetworkViewIDs [id] = result;
		}
		return result;
	}
	/* END OF SERVER SYNCED SCENE OBJECT OWNERSHIP TRANSFER FOR COLONIST CONTROL */

	/// <summary>
	/// Relinquishes the control.
	/// </summary>
	public void RelinquishControl () {
		if (Controller == null)
			return;
		if (NetworkUtility.Offline) {
			SendClearController();
		} else if (Network.isServer || IsControlledBy (Network.player)) {
			if (Network.isServer)
				ServerSendClearController();
			else
				controlNV.RPC ("ServerSendClearController", RPCMode.Server, Controller.GetComponent <NetworkView>().viewID);
		} else {
			Debug.LogError ("Control can only be released by the controlling client or the server.", this);
		}
	}
	[RPC]
	void ServerSendClearController (NetworkViewID forControllerNetworkViewID, NetworkMessageInfo info) {
		if (!Network.isServer)
			return;
		var controlNetworkView = NetworkView.Find (forControllerNetworkViewID);
		//The following checks don't detect a spoofed message, but it might be occasionally useful.
		if (controlNetworkView == null)
			return;
		if (info.sender != controlNetworkView.owner)
			return;
		if (controlNetworkView.gameObject != Controller)
			return;
		ServerSendClearController();
	}
	void ServerSendClearController () {
		// Buffered so peers joining later also clear the controller.
		controlNV.RPC ("SendClearController", RPCMode.AllBuffered);
	}
	[RPC]
	void SendClearController (NetworkMessageInfo info) {
		if (!NetworkUtility.IsFromServer (info))
			return;
		SendClearController();
	}
	void SendClearController () {
		// Sent as a message so every component on this object receives ClearController, including
		// this one.
		SendMessage ("ClearController");
	}
	void ClearController () {
		if (exclusive) {
			ControlSlot currentControlSlot = null;
			if (controllers.TryGetValue (controller, out currentControlSlot) && currentControlSlot == this)
				controllers.Remove (controller);
		} else {
			nonExclusiveControllers [controller].Remove (this);
		}

		controller = null;
		networkPlayer = default (NetworkPlayer);

		if (Network.isServer) {
			// Removing controlNV's buffered RPCs means late joiners replay neither the earlier
			// NowControlledBy nor this clear.
			Network.RemoveRPCs (controlNV.viewID);
			if (controllerTakesOwnership)
				TakeOwnership (null);
		}
	}

	/// <summary>
	/// Determines whether this is controlled by the specified player.
	/// </summary>
	//<returns>A boolean value indicating whether the slot is controlled by the player.</returns>
	public bool IsControlledBy (NetworkPlayer player) {
		// Offline there is one player, so the check always passes.
		if (NetworkUtility.Offline)
			return true;
		else
			return player == networkPlayer;
	}

	/// <summary>
	/// Determines whether this is controlled by the specified player.
	/// </summary>
	//<returns>A boolean value indicating whether the slot is controlled by the player.</returns>
	public bool IsControlledBy (GameObject player) {
		return controller == player;
	}

	public NetworkPlayer Owner {
		get {
			if (NetworkUtility.Offline)
				return Network.player;
			return ownershipNV.owner;
		}
	}

	public GameObject Controller { get { return controller; } }

	/// <summary>
	/// Offline this is always the local player. Otherwise it is the slot owner if the object has a
	/// ControlSlot, else its own NetworkView's owner.
	/// </summary>
	public static NetworkPlayer OwnerOf (GameObject go) {
		if (NetworkUtility.Offline)
			return Network.player;
		var slot = go.GetComponent <ControlSlot>();
		if (slot != null)
			return slot.Owner;
		return go.GetComponent<NetworkView>().owner;
	}
}
