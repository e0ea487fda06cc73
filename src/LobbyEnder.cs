/*
 * Shows only the lobby button that suits the current network role; pressing it leaves the session
 * in the way that role allows and returns to the connection screen. Start wires the handlers once,
 * and Update re-evaluates which button is visible every frame from Network.peerType.
 */
using UnityEngine;

public class LobbyEnder : MonoBehaviour
{
    public Button backButton;
    public Button disconnectButton;
    public Button stopServerButton;
    public GameObject connectionScreen;

    void Start()
    {
        backButton.Pressed += () =>
        {
            connectionScreen.SetActive(true);
        };

        disconnectButton.Pressed += () =>
        {
            Network.Disconnect();
            connectionScreen.SetActive(true);
        };

        stopServerButton.Pressed += () =>
        {
            ClientDisconnection.DeliberateDisconnection = true;
            Network.Disconnect();
            connectionScreen.SetActive(true);
        };
    }

    void Update()
    {
        var networkType = Network.peerType;

        backButton.gameObject.SetActive(networkType == NetworkPeerType.Disconnected);
        stopServerButton.gameObject.SetActive(networkType == NetworkPeerType.Server);
        // Across these three checks, each of the four peer types shows exactly one button.
        disconnectButton.gameObject.SetActive(networkType == NetworkPeerType.Client || networkType == NetworkPeerType.Connecting);
    }
}
