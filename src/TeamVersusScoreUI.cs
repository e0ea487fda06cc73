using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A team's panel in team versus: the frags of its players together. It hides once its last player
/// is gone.
/// </summary>
public class TeamVersusScoreUI : MonoBehaviour
{
    public tk2dTextMesh label;

    private List<Player> players = new List<Player>(2);

    public void AddPlayer(Player p)
    {
        if (!players.Contains(p))
            players.Add(p);
    }

    public void RemovePlayer(Player p)
    {
        players.Remove(p);
        if (players.Count == 0)
            gameObject.SetActive(false);
    }

    private void Update()
    {
        int total = 0;
        foreach (var player in players)
            total += player.GetComponent<PlayerScore>().Frags;
        string text = total.ToString(CultureInfo.InvariantCulture);
        if (label.text != text)
            label.text = text;
    }
}
