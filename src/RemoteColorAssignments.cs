using UnityEngine;

/// <summary>
/// The colours of the slots that other clients hold, as those clients send them while choosing;
/// the counterpart of LocalPlayerColorAssignments. One instance carries the NetworkView for the RPCs.
/// </summary>
public class RemoteColorAssignments : MonoBehaviour
{
    static CharacterColors[] colors = new CharacterColors[4];
    static RemoteColorAssignments instance;
    NetworkView networkView;

    public static CharacterColors GetPlayerColors(int playerIndex)
    {
        return colors[playerIndex];
    }

    /// <summary>
    /// Sends a local slot's choice to the other peers; a null colour is the default, matching or
    /// random choice.
    /// </summary>
    public static void SetColor(CustomizeColor.ColorType type, int playerIndex, Color? color)
    {
        Color c = color ?? default(Color);
        instance.networkView.RPC("ReceiveColor", RPCMode.OthersBuffered, (int)type, playerIndex, color.HasValue, c.r, c.g, c.b, c.a);
    }

    void Awake()
    {
        instance = this;
        networkView = GetComponent<NetworkView>();
    }

    [RPC]
    void ReceiveColor(int type, int playerIndex, bool hasColor, float r, float g, float b, float a, NetworkMessageInfo info)
    {
        CustomizeColor.SetTypeColor(ref colors[playerIndex], (CustomizeColor.ColorType)type, hasColor ? new Color(r, g, b, a) : (Color?)null);
    }
}
