using System.Globalization;
using UnityEngine;

/// <summary>
/// The score part of a player's info panel: the player's frags, shown in the versus modes only.
/// </summary>
public class VersusScoreUI : MonoBehaviour
{
    public tk2dTextMesh label;

    private int playerIndex;
    private PlayerScore score;

    public void SetUp(int playerIndex, PlayerScore score)
    {
        this.playerIndex = playerIndex;
        this.score = score;
        label.gameObject.SetActive(LevelLoader.Mode != GameMode.Campaign);
    }

    private void Update()
    {
        if (score == null)
            return;
        // The player's number is shown because team versus orders the panels by team.
        string text = string.Format(CultureInfo.InvariantCulture, "P{0}: {1}", playerIndex + 1, score.Frags);
        if (label.text != text)
            label.text = text;
    }
}
