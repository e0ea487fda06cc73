/*
 * Keeps the shared table of the four player slots in static arrays: whether each slot is used,
 * which peer owns it and the player ID in it. A peer states its own claims with MakeClaims. The
 * server applies them directly or receives them serialized over RPC, and ignores slots that
 * another peer holds. Broadcast then sends every connected peer the table with that peer's own
 * ownership flags and resolves local control. Peers accept the table only from the server. After a
 * level loads, the server also picks spawn points and sends them with the table, so every peer
 * spawns the same players.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class PlayerSlotAssignments : MonoBehaviour
{
    public static void MakeClaims(PlayerID?[] slotClaims)
    {
        for (int i = 0; i < 4; i++)
        {
            bool claimed = slotClaims[i] != null;

            // A slot this peer held but now leaves unclaimed is freed locally at once, before the
            // server replies.
            if (PlayerSlotAssignments.slotAssignedToUs[i] && !claimed)
                PlayerSlotAssignments.slotUsed[i] = false;
            if (claimed)
            {
                PlayerSlotAssignments.slotUsed[i] = true;
                PlayerSlotAssignments.slotIDs[i] = slotClaims[i];
            }

            // Ownership here comes from the claim alone; on a client the server's later
            // ReceiveAssignments overwrites it with the server's view.
            PlayerSlotAssignments.slotAssignedToUs[i] = claimed;
        }

        // The server applies the claims with itself as owner; a client sends them to the server,
        // which applies them and broadcasts the result back.
        if (Network.isServer)
            PlayerSlotAssignments.instance.ClaimedSlots(slotClaims, Network.player);
        else
            PlayerSlotAssignments.instance.networkView.RPC("ClaimedSlots", RPCMode.Server, Serialize(slotClaims));
    }

    public static bool SlotAssignedToUs(int slotIndex)
    {
        return PlayerSlotAssignments.slotUsed[slotIndex] && PlayerSlotAssignments.slotAssignedToUs[slotIndex];
    }

    public static bool SlotAssignedToAnotherClient(int slotIndex)
    {
        return PlayerSlotAssignments.slotUsed[slotIndex] && !PlayerSlotAssignments.slotAssignedToUs[slotIndex];
    }

    /// <summary>
    /// Returns the claimed ID of a used slot; otherwise falls back to the local player ID for that
    /// slot index.
    /// </summary>
    public static PlayerID SlotPlayerID(int slotIndex)
    {
        if (PlayerSlotAssignments.slotUsed[slotIndex] && PlayerSlotAssignments.slotIDs[slotIndex] != null)
            return (PlayerID)PlayerSlotAssignments.slotIDs[slotIndex];

        return ControlAssignment.GetLocalPlayerID(slotIndex);
    }

    private static PlayerSlotAssignments instance;
    /// <summary>
    /// Each array is indexed by slot number 0 to 3. slotClient is filled only on the server, where
    /// it names each slot's owner; slotAssignedToUs is this peer's own ownership flag.
    /// </summary>
    private static bool[] slotUsed = new bool[] { false, false, false, false };
    private static PlayerID?[] slotIDs = new PlayerID?[] { null, null, null, null };
    private static NetworkPlayer[] slotClient = new NetworkPlayer[4];
    private static bool[] slotAssignedToUs = new bool[] { false, false, false, false };
    private NetworkView networkView;

    private bool isServer;
    /// <summary>
    /// Scratch array refilled for each recipient in SendAssignmentsTo, since each peer gets flags
    /// for its own slots.
    /// </summary>
    private bool[] slotAssignedToThem = new bool[] { false, false, false, false };

    private void Start()
    {
        PlayerSlotAssignments.instance = this;
        this.networkView = this.GetComponent<NetworkView>();
    }

    [RPC]
    private void ReceiveAssignments(bool[] slotUsed, bool[] slotAssignedToUs, byte[] slotIDsSerialized, NetworkMessageInfo info)
    {
        // Same as ReceiveAssignmentsAndSpawn with no spawn data, so control assignments may still
        // change.
        this.ReceiveAssignmentsAndSpawn(slotUsed, slotAssignedToUs, slotIDsSerialized, null, info);
    }

    [RPC]
    private void ReceiveAssignmentsAndSpawn(bool[] slotUsed, bool[] slotAssignedToUs, byte[] slotIDsSerialized, int[] playerSpawnPointIndices, NetworkMessageInfo info)
    {
        if (!NetworkUtility.IsFromServer(info))
            return;

        PlayerID?[] slotIDs;
        try
        {
            slotIDs = Deserialize(slotIDsSerialized);
        }
        catch
        {
            return;
        }

        // A malformed table from the server is dropped whole, so the static arrays always stay
        // four long.
        if (slotUsed.Length != 4 ||
            slotAssignedToUs.Length != 4 ||
            slotIDs.Length != 4)
        {
            return;
        }

        if (playerSpawnPointIndices != null &&
            playerSpawnPointIndices.Length != 4)
        {
            return;
        }

        // The received arrays replace the static ones outright.
        PlayerSlotAssignments.slotUsed = slotUsed;
        PlayerSlotAssignments.slotAssignedToUs = slotAssignedToUs;
        PlayerSlotAssignments.slotIDs = slotIDs;

        // When spawn data is present, allowChanges is false so control assignment stays fixed for
        // the spawn.
        ControlAssignment.ResolveWithServerAssignments(allowChanges: playerSpawnPointIndices == null);

        if (playerSpawnPointIndices != null)
            PlayerSpawner.SpawnAll(playerSpawnPointIndices);
    }

    /// <summary>
    /// Reads the format Serialize writes: an Int32 slot count, then for each slot a bool flag
    /// followed by the PlayerID's own encoding when the flag is true. Short or bad data throws, and
    /// both callers catch the exception and drop the message.
    /// </summary>
    private static PlayerID?[] Deserialize(byte[] bytes)
    {
        BinaryReader reader = new BinaryReader(new MemoryStream(bytes, writable: false));

        int slotsLength = reader.ReadInt32();

        // Each slot takes at least one byte for its presence flag.
        if (slotsLength < 0 || slotsLength > reader.BaseStream.Length - reader.BaseStream.Position)
            throw new InvalidDataException("Slot count exceeds the serialized data.");

        PlayerID?[] ids = new PlayerID?[slotsLength];
        for (int i = 0; i < slotsLength; i++)
            ids[i] = reader.ReadBoolean() ? PlayerID.Deserialize(reader) : (PlayerID?)null;

        return ids;
    }

    private static byte[] Serialize(PlayerID?[] ids)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);

        int slotsLength = ids.Length;
        writer.Write(slotsLength);
        for (int i = 0; i < slotsLength; i++)
        {
            PlayerID? id = ids[i];
            bool hasValue = id != null;
            writer.Write(hasValue);
            if (hasValue)
                ((PlayerID)id).Serialize(writer);
        }

        // ToArray returns only the written bytes; for example, four empty slots serialize to 4 + 4
        // = 8 bytes.
        return stream.ToArray();
    }

    [RPC]
    private void ClaimedSlots(byte[] slotClaimsSerialized, NetworkMessageInfo info)
    {
        if (!Network.isServer) // exploit
            return;

        PlayerID?[] slotClaims;
        try
        {
            slotClaims = Deserialize(slotClaimsSerialized);
        }
        catch
        {
            return;
        }

        // A client's claims must cover exactly as many slots as the table has.
        if (slotClaims.Length != PlayerSlotAssignments.slotUsed.Length)
            return;

        // info.sender identifies the claiming client, so ownership goes to the peer that sent the
        // claims.
        this.ClaimedSlots(slotClaims, info.sender);
    }

    private void ClaimedSlots(PlayerID?[] slotClaims, NetworkPlayer claimingClient)
    {
        for (int i = 0; i < 4; i++)
        {
            // Slot used by another client.
            if (PlayerSlotAssignments.slotUsed[i] && PlayerSlotAssignments.slotClient[i] != claimingClient)
                continue;

            PlayerID? claim = slotClaims[i];
            bool claimed = claim != null;
            // A slot that is free or owned by this client is cleared when the claim is null, and
            // otherwise goes to the client with the claimed ID. A client therefore releases a slot
            // by sending null for it.
            PlayerSlotAssignments.slotUsed[i] = claimed;
            PlayerSlotAssignments.slotClient[i] = claimed ? claimingClient : default(NetworkPlayer);
            PlayerSlotAssignments.slotIDs[i] = claim;
        }

        this.Broadcast();
    }

    private void Broadcast(NetworkPlayer? excludingClient = null, int[] playerSpawnPointIndices = null)
    {
        // Each peer gets its own ownership flags; excludingClient skips a peer that has just
        // disconnected.
        foreach (NetworkPlayer otherClient in Network.connections)
        {
            if (excludingClient != null && (NetworkPlayer)excludingClient == otherClient)
                continue;

            this.SendAssignmentsTo(otherClient, playerSpawnPointIndices);
        }

        // The server gets its own flags by comparing slotClient with its own NetworkPlayer, since
        // no broadcast is sent to itself.
        for (int i = 0; i < 4; i++)
            PlayerSlotAssignments.slotAssignedToUs[i] = PlayerSlotAssignments.slotUsed[i] && PlayerSlotAssignments.slotClient[i] == Network.player;

        ControlAssignment.ResolveWithServerAssignments(allowChanges: playerSpawnPointIndices == null);

        if (playerSpawnPointIndices != null)
            PlayerSpawner.SpawnAll(playerSpawnPointIndices);
    }

    private void SendAssignmentsTo(NetworkPlayer client, int[] playerSpawnPointIndices = null)
    {
        for (int i = 0; i < 4; i++)
            this.slotAssignedToThem[i] = PlayerSlotAssignments.slotUsed[i] && PlayerSlotAssignments.slotClient[i] == client;

        if (playerSpawnPointIndices == null)
            this.networkView.RPC("ReceiveAssignments", client, PlayerSlotAssignments.slotUsed, this.slotAssignedToThem, Serialize(PlayerSlotAssignments.slotIDs));
        else
            this.networkView.RPC("ReceiveAssignmentsAndSpawn", client, PlayerSlotAssignments.slotUsed, this.slotAssignedToThem, Serialize(PlayerSlotAssignments.slotIDs), playerSpawnPointIndices);
    }

    private void Update()
    {
        // Checks each frame whether this peer has just become or stopped being the server.
        bool wasServer = this.isServer;
        this.isServer = Network.isServer;

        // Did not change.
        if (wasServer == this.isServer)
            return;

        // Becoming the server keeps the current table and resolves control with it; losing the
        // role clears the table.
        if (this.isServer)
            ControlAssignment.ResolveWithServerAssignments(allowChanges: true);
        else
            this.ResetSlotsToDefaults();
    }

    private void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (Network.isServer)
            return;

        this.ResetSlotsToDefaults();
    }

    private void ResetSlotsToDefaults()
    {
        for (int i = 0; i < 4; i++)
        {
            PlayerSlotAssignments.slotUsed[i] = false;
            PlayerSlotAssignments.slotClient[i] = default(NetworkPlayer);
            PlayerSlotAssignments.slotIDs[i] = null;
        }
    }

    private void OnPlayerConnected(NetworkPlayer client)
    {
        // A newly connected peer gets the current table straight away, and nothing in the table
        // changes.
        this.SendAssignmentsTo(client);
    }

    private void OnPlayerDisconnected(NetworkPlayer client)
    {
        for (int i = 0; i < 4; i++)
        {
            if (PlayerSlotAssignments.slotUsed[i] && PlayerSlotAssignments.slotClient[i] == client)
            {
                PlayerSlotAssignments.slotUsed[i] = false;
                PlayerSlotAssignments.slotClient[i] = default(NetworkPlayer);
                PlayerSlotAssignments.slotIDs[i] = null;
            }
        }

        // The freed slots are sent to the remaining peers; the departed peer is skipped.
        this.Broadcast(excludingClient: client);
    }

    private void OnLoadedLevelEverywhere()
    {
        // Server may have not actually loaded the level yet.
        if (!NetworkUtility.Offline && !Network.isServer)
            return;

        int[] playerSpawnPointIndices;
        Transform spawnPointsParent = PlayerSpawner.GetSpawnPointsParent();
        if (spawnPointsParent != null)
        {
            IEnumerable<int> spawnPointIndices = Enumerable.Range(0, spawnPointsParent.childCount);

            // Spawn points are shuffled in every mode except Campaign, where they are shuffled
            // only if the parent has RandomizeSpawnPoints.
            if (LevelLoader.Mode != GameMode.Campaign || spawnPointsParent.GetComponent<RandomizeSpawnPoints>())
                spawnPointIndices = Utility.Shuffle(spawnPointIndices);

            // At most four points are taken. Only a successful MoveNext changes spawnPointIndex, so if
            // there are fewer points than active slots, it stays on the last point and some players share it.
            IEnumerator<int> spawnPointIndexEnumerator = spawnPointIndices.Take(4).GetEnumerator();
            spawnPointIndexEnumerator.MoveNext();
            int spawnPointIndex = spawnPointIndexEnumerator.Current;

            playerSpawnPointIndices = new int[4];

            // Example: with two spawn points unshuffled, slots 0 to 2 active and slot 3 unused,
            // the result is [0, 1, 1, -1].
            for (int i = 0; i < 4; i++)
            {
                // Exclude unassigned slots, so that single-player games with bot control do not spawn bots.
                if ((NetworkUtility.Offline && ControlAssignment.IsPlayerActiveLocally(i)) || PlayerSlotAssignments.slotUsed[i])
                {
                    playerSpawnPointIndices[i] = spawnPointIndex;
                    if (spawnPointIndexEnumerator.MoveNext())
                        spawnPointIndex = spawnPointIndexEnumerator.Current;
                }
                // Not assigned, do not spawn.
                else
                    playerSpawnPointIndices[i] = -1;
            }
        }
        else
            playerSpawnPointIndices = null;

        // On the server the indices go out with the table, and spawning happens inside Broadcast;
        // offline the players spawn directly. The indices are null when no spawn-point parent
        // exists.
        if (Network.isServer)
            this.Broadcast(playerSpawnPointIndices: playerSpawnPointIndices);
        else if (NetworkUtility.Offline)
            PlayerSpawner.SpawnAll(playerSpawnPointIndices);
    }
}
