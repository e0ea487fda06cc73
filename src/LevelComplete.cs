using System;
using UnityEngine;

/// <summary>
/// Completes a campaign level when any player reaches its trigger: keeps its time (HighScores keeps
/// the best), raises Complete (enemies die, off-screen objects come back) and activates the level's
/// end objects (time slows, the camera pulls back, the end-of-level UI shows). The server, or an
/// offline game, decides.
/// </summary>
public class LevelComplete : MonoBehaviour
{
    public static event Action Complete;

    /// <summary>
    /// If null, the first TriggeredByAnyPlayer under this object.
    /// </summary>
    public TriggeredByAnyPlayer trigger;
    public GameObject toActivate;

    bool completed;

    void Awake()
    {
        if (trigger == null)
            trigger = GetComponentInChildren<TriggeredByAnyPlayer>();
    }

    void Update()
    {
        if (completed || !trigger.Triggered)
            return;

        if (NetworkUtility.Offline)
            Completed(LevelTimer.Elapsed);
        else if (Network.isServer)
            GetComponent<NetworkView>().RPC("Completed", RPCMode.All, LevelTimer.Elapsed);
    }

    [RPC]
    void Completed(float levelTime, NetworkMessageInfo info)
    {
        if (!NetworkUtility.IsFromServer(info))
            return;
        Completed(levelTime);
    }

    void Completed(float levelTime)
    {
        completed = true;
        // The time is kept before Complete is raised, so its handlers can read it.
        LevelTimer.Stop(levelTime);
        HighScores.Record(Application.loadedLevelName, levelTime);
        if (Complete != null)
            Complete();
        toActivate.SetActive(true);
    }
}
