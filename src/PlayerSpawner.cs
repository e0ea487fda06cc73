/*
 * Spawns player objects at spawn points, which are the children of the root object named "Player
 * Spawn Points". SpawnAll maps each of the four slots to a child index and calls Spawn on that
 * child's PlayerSpawner. Spawn instantiates the prefab and sets team and colours, either locally
 * or through a buffered RPC. It then wires the matching input processors from the permanent system
 * into the new player's role inputs.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
    public GameObject playerPrefab;

    public static Transform GetSpawnPointsParent()
    {
        // The leading slash makes Find match only a root object with this name.
        GameObject spawnPointsGameObject = GameObject.Find("/Player Spawn Points");
        if (spawnPointsGameObject == null)
            return null;
        return spawnPointsGameObject.transform;
    }

    public static void SpawnAll(int[] playerSpawnPointIndices)
    {
        Transform spawnPointsParent = PlayerSpawner.GetSpawnPointsParent();
        if (spawnPointsParent == null)
            return;

        // Do not spawn if an insufficient number of spawn points exist.
        int spawnPointsLength = spawnPointsParent.childCount;

        for (int i = 0; i < 4; i++)
        {
            // Expects four entries, read in slot order. The first out-of-range index stops
            // spawning for that slot and every later one, while earlier slots stay spawned; -1
            // skips a slot.
            int spawnPointIndex = playerSpawnPointIndices[i];
            if (spawnPointIndex >= spawnPointsLength)
                return;

            if (spawnPointIndex < 0)
                continue;

            spawnPointsParent.GetChild(spawnPointIndex).GetComponent<PlayerSpawner>().Spawn(i);
        }
    }

    public void Spawn(int playerIndex)
    {
        ReadOnlyCollection<ControlAssignment.ControlTypeEntry> controlTypeEntries = ControlAssignment.ControlTypesForPlayer(playerIndex);
        // With no control types for this slot, no one controls it, so nothing spawns.
        if (controlTypeEntries.Count == 0)
            return;

        GameObject go = NetworkUtility.Instantiate(this.playerPrefab, this.transform.position, this.transform.rotation, group: (int)NetworkUtility.Groups.Default);

        int team;
        switch (LevelLoader.Mode)
        {
        case GameMode.Versus:
            team = playerIndex;
            break;
        case GameMode.TeamVersus:
            team = LobbyTeams.TeamIndexForPlayer(playerIndex);
            break;
        default:
            team = 0;
            break;
        }

        CharacterColors playerColors = ControlAssignment.GetPlayerColors(playerIndex);
        // Unset colours are filled in: body and helmet from per-player defaults, and the face at
        // random. These filled values are the ones sent, so every peer shows the same colours.
        playerColors.Body = playerColors.BodyOrDefaultForPlayer(playerIndex);
        playerColors.Helmet = playerColors.HelmetOrMatchingForPlayer(playerIndex);
        playerColors.Face = playerColors.FaceOrRandom();

        if (NetworkUtility.Offline)
            go.GetComponent<Player>().SetPlayerDetails(playerIndex, team, playerColors);
        else
        {
            Color body = (Color)playerColors.Body;
            Color helmet = (Color)playerColors.Helmet;
            Color face = (Color)playerColors.Face;

            // Colours are sent as separate float channels, and alpha is not sent. AllBuffered
            // means peers that join later also receive the details.
            go.GetComponent<NetworkView>().RPC("SetPlayerDetails", RPCMode.AllBuffered, playerIndex, team, body.r, body.g, body.b, helmet.r, helmet.g, helmet.b, face.r, face.g, face.b);
        }

        // For each RoleInput<T> component on the player, the nested Processor type is looked up.
        // Processors of that type under the permanent system are kept when any control type entry
        // matches: its type is assignable and its index is null or equal to the processor's
        // InstanceIndex. Each kept processor is passed to the role's AddProcessor by reflection,
        // since the generic argument is not known here.
        var roles = Utility.GetComponentsOfOpenGenericClass(go.transform, typeof(RoleInput<>));
        foreach (var role in roles)
        {
            System.Type roleType = role.GetType();
            System.Type processorType = roleType.GetNestedType("Processor");
            var processors = Utility.PermanentSystem.GetComponentsInChildren(processorType).AsEnumerable().Where((processor) =>
                {
                    System.Type processorInstanceType = processor.GetType();
                    foreach (var controlTypeEntry in controlTypeEntries)
                    {
                        if (controlTypeEntry.Type.IsAssignableFrom(processorInstanceType) &&
                            (controlTypeEntry.Index == null || (processor as MultipleInstanceProcessor).InstanceIndex == controlTypeEntry.Index))
                        {
                            return true;
                        }
                    }
                    return false;
                });
            MethodInfo addProcessorMethod = roleType.GetMethod("AddProcessor");
            foreach (var processor in processors)
                addProcessorMethod.Invoke(role, new object[] { processor });
        }
    }
}
