using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the level chosen in the lobby on every peer and keeps the lobby's mode, difficulty and
/// player count for it. Lives with a NetworkView on the permanent system, so it outlasts the loads.
/// </summary>
public class LevelLoader : MonoBehaviour {
    public const string LobbySceneName = "Lobby";

    public static GameMode Mode { get; private set; }
    public static int Difficulty { get; private set; }
    public static int PlayerCount { get; private set; }

    static LevelLoader instance;
    NetworkView networkView;
    string loadingLevel;
    /// <summary>
    /// Server or offline: the peers that have loaded the level and the control types they use.
    /// </summary>
    int loadedPeerCount;
    List<string> controlTypes = new List<string>();

    public static void StartGame() {
        var level = LobbyLevelSelect.GetLevels(LobbyGameMode.Mode)[LobbyLevelSelect.Index];
        var mode = (int)LobbyGameMode.Mode;
        var difficulty = LobbyDifficulty.DifficultyLevel;
        var playerCount = ControlAssignment.PlayerCount();
        // Only the server starts a networked game; RPCMode.All also loads it here.
        if (NetworkUtility.Offline)
            instance.LoadLevel(level, mode, difficulty, playerCount);
        else if (Network.isServer)
            instance.networkView.RPC("LoadLevel", RPCMode.All, level, mode, difficulty, playerCount);
    }

    public static void ReturnToLobby() {
        // The return is done, so ClientDisconnection stops asking for it.
        ClientDisconnection.Disconnection = false;
        Application.LoadLevel(LobbySceneName);
    }

    void Awake() {
        instance = this;
        networkView = GetComponent<NetworkView>();
    }

    [RPC]
    void LoadLevel(string level, int mode, int difficulty, int playerCount, NetworkMessageInfo info) {
        if (!NetworkUtility.IsFromServer(info))
            return;
        LoadLevel(level, mode, difficulty, playerCount);
    }

    void LoadLevel(string level, int mode, int difficulty, int playerCount) {
        Mode = (GameMode)mode;
        Difficulty = difficulty;
        PlayerCount = playerCount;
        loadedPeerCount = 0;
        controlTypes.Clear();
        loadingLevel = level;
        Application.LoadLevel(level);
    }

    void Update() {
        // The level has loaded here once it is the loaded level; each peer then reports to the
        // server (offline, to itself) with its players' control types.
        if (loadingLevel == null || Application.loadedLevelName != loadingLevel)
            return;
        loadingLevel = null;

        var localControlTypes = string.Join(",", AllClientControlTypes.Local());
        if (NetworkUtility.Offline || Network.isServer)
            LevelLoaded(localControlTypes);
        else
            networkView.RPC("LevelLoaded", RPCMode.Server, localControlTypes);
    }

    [RPC]
    void LevelLoaded(string peerControlTypes, NetworkMessageInfo info) {
        if (!Network.isServer)
            return;
        LevelLoaded(peerControlTypes);
    }

    void LevelLoaded(string peerControlTypes) {
        controlTypes.AddRange(peerControlTypes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        // Loaded everywhere once this peer and every client have reported.
        if (++loadedPeerCount < Network.connections.Length + 1)
            return;

        if (NetworkUtility.Offline)
            LoadedLevelEverywhere();
        else
            networkView.RPC("LoadedLevelEverywhere", RPCMode.All);
        // Reported after the broadcast: ControlTypeDependentActivator sends OnLoadedLevelEverywhere
        // to the child it activates, which the broadcast did not reach while inactive.
        AllClientControlTypes.Report(controlTypes);
    }

    [RPC]
    void LoadedLevelEverywhere(NetworkMessageInfo info) {
        if (!NetworkUtility.IsFromServer(info))
            return;
        LoadedLevelEverywhere();
    }

    void LoadedLevelEverywhere() {
        LevelTimer.Restart();
        // Every active object, the permanent system's too, as it stands now; the players spawned
        // from PlayerSlotAssignments' handler are not included.
        foreach (var t in FindObjectsOfType<Transform>())
            if (t.parent == null)
                t.gameObject.BroadcastMessage("OnLoadedLevelEverywhere", SendMessageOptions.DontRequireReceiver);
    }
}
