/*
 * Flags a client's loss of the server outside the lobby, then returns to the lobby once networking
 * is offline.
 */
using UnityEngine;

public class ClientDisconnection : MonoBehaviour
{
    private void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (Network.isServer) return;

        if (Application.loadedLevelName == "Lobby") return;

        Disconnection = true;
    }

    private void Update()
    {
        // This is polled each frame, so the return waits until networking reports offline.
        if (NetworkUtility.Offline && Disconnection) LevelLoader.ReturnToLobby();
    }

    public static bool DeliberateDisconnection { get; set; }
    public static bool Disconnection { get; set; }
}
