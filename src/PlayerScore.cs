/*
 * Tracks one player's damage dealt and frag count, plus a tally of frags against each player
 * index. On the server, Update sends damage and frags to every peer whenever either differs from
 * what was last sent. ReceivePlayerScore applies those values only when the server sent them. The
 * per-player tally is kept locally and is not sent.
 */
using System.Linq;
using UnityEngine;

public class PlayerScore : MonoBehaviour
{
    public float DamageDealt { get; set; }

    public int Frags { get; private set; }

    private float lastSentDamageDealt;
    private int lastSentFrags;

    public void Fragged(int playerIndex)
    {
        this.Frags++;
        // playerIndex indexes a four-slot array, so it must be 0 to 3.
        this.fragsAgainstPlayerIndex[playerIndex]++;
    }

    public void SelfFragged()
    {
        this.Frags--;
        // The player's own index is read from Player on the first self-frag and then cached; -1
        // means it has not been read yet.
        if (this.selfPlayerIndex == -1)
            this.selfPlayerIndex = this.GetComponent<Player>().PlayerIndex;
        this.fragsAgainstPlayerIndex[this.selfPlayerIndex]--;
    }

    public int FragsAgainst(int playerIndex)
    {
        return this.fragsAgainstPlayerIndex[playerIndex];
    }

    private NetworkView networkView;
    private int[] fragsAgainstPlayerIndex = new int[4];
    private int selfPlayerIndex = -1;

    private void Awake()
    {
        this.networkView = this.GetComponent<NetworkView>();
    }

    private void Update()
    {
        if (!Network.isServer)
            return;

        if (this.lastSentDamageDealt != this.DamageDealt ||
            this.lastSentFrags != this.Frags)
        {
            this.lastSentDamageDealt = this.DamageDealt;
            this.lastSentFrags = this.Frags;
            this.networkView.RPC("ReceivePlayerScore", RPCMode.All, this.lastSentDamageDealt, this.lastSentFrags);
        }
    }

    [RPC]
    private void ReceivePlayerScore(float damageDealt, int frags, NetworkMessageInfo info)
    {
        if (!NetworkUtility.IsFromServer(info))
            return;

        // RPCMode.All also reaches the server itself, whose values are already current.
        if (NetworkUtility.SentBySelf(info))
            return;

        this.DamageDealt = damageDealt;
        this.Frags = frags;
    }
}
