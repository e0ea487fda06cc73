/*
 * Keeps the lobby's selected level as a static index shared across networked peers, with a level
 * list per game mode built from inspector arrays in Awake. Setting Index clamps the value to the
 * current mode's list, then applies it directly when offline or sends it by RPC to every peer, the
 * sender included. Newly connected players are sent the current index. Awake must run before
 * Index, GetLevels or Clamp is used, since it assigns the static collections and instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;


//sets and get current level
public class LobbyLevelSelect : MonoBehaviour
{
    public string[] campaignLevels;
    public string[] versusLevels;
    static ReadOnlyCollection<string> campaignLevelsReadonly;
    static ReadOnlyCollection<string> versusLevelsReadonly;

    public static int Index { 
        // Reading also clamps, so after a switch to a shorter list a stored 5 with three levels
        // reads as 2.
        get { return Clamp(index); }
        set { instance.SendLevelIndex(Clamp(value)); } 
    }

    public static ReadOnlyCollection<string> GetLevels(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.Campaign:
                return campaignLevelsReadonly;
            // Any mode other than Campaign uses the versus list.
            default:
                return versusLevelsReadonly;
        }
    }

    public static string GetLevelName(string levelID)
    {
        switch(levelID)
        {
            case "Skyline":
                return "Skyline (Tutorial)";
            case "Japan":
                return "Japan";
            case "Moon":
                return "Apollo";
            case "Pirates":
                return "Pirates";
            case "Moon Race":
                return "Space Race";
            case "Treetops":
                return "Treetops";
            case "Skyline 2":
                return "Skyline 2";
            case "Office":
                return "Headquarters";
            case "Corruption 2":
                return "Corruption 2";
            case "Platforms":
                return "Platforms";
            case "Skyline VS":
                return "Skyline";
            case "Japan VS":
                return "Japan";
            case "Treetops VS":
                return "Treetops";
            default:
                return "Unknown";
        }
    }

    public static int Clamp(int index)
    {
        return Mathf.Clamp(index, 0, GetModeLevels().Count - 1);
    }

    static ReadOnlyCollection<string> GetModeLevels()
    {
        return GetLevels(LobbyGameMode.Mode);
    }

    void Awake()
    {
        campaignLevelsReadonly = Array.AsReadOnly(campaignLevels);
        versusLevelsReadonly = Array.AsReadOnly(versusLevels);
        instance = this;
        networkView = GetComponent<NetworkView>();
    }

    void SendLevelIndex(int newIndex)
    {
        if (NetworkUtility.Offline)
            ReceiveLevelIndex(newIndex);
        else
            networkView.RPC("ReceiveLevelIndex", RPCMode.All, newIndex);
    }

    [RPC]
    void ReceiveLevelIndex(int newIndex)
    {
        index = newIndex;
    }

    void OnPlayerConnected(NetworkPlayer newPlayer)
    {
        // The resend goes to all peers, which lets a late joiner pick up the current selection.
        SendLevelIndex(Index);
    }

    static int index = 0;
    static LobbyLevelSelect instance;
    new NetworkView networkView;
}
