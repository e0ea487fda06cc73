/*
 * Shows the chosen lobby game mode by copying its button's text, and shows the difficulty row only
 * for campaign and the teams row only for team versus.
 */
using System;
using UnityEngine;

public class GameModeDisplay : MonoBehaviour
{
    public tk2dTextMesh label;
    public Button campaignButton;
    public Button versusButton;
    public Button teamVersusButton;
    public GameObject difficultyRow;
    public GameObject teamsRow;

    /// <summary>
    /// An out-of-range value, so the first Update always refreshes.
    /// </summary>
    private GameMode lastMode = (GameMode)int.MinValue;

	private void Update()
	{
        var mode = LobbyGameMode.Mode;
        if (mode == lastMode)
            return;
        lastMode = mode;

        Button selectedButton;
        // A mode without a button here throws NotImplementedException.
        switch (mode)
        {
            case GameMode.Campaign: selectedButton = campaignButton; break;
            case GameMode.Versus: selectedButton = versusButton; break;
            case GameMode.TeamVersus: selectedButton = teamVersusButton; break;
            default: throw new NotImplementedException();
        }

        label.text = selectedButton.Text;

        difficultyRow.SetActive(mode == GameMode.Campaign);
        teamsRow.SetActive(mode == GameMode.TeamVersus);
	}
}
