/*
 * Gates game start from the lobby summary: each button press needs at least one player and a
 * selected level that isn't on the unavailable list, otherwise an error is shown before loading
 * begins.
 */
using System;
using UnityEngine;

public class GameSummary : MonoBehaviour {

    public Button startGameButton;
    public LobbyError errorScreen;
    public ActivateExclusively levelSelectScreen;

    void Start() {
        string[] unavailableLevels = new[] { "Skyline 2", "Office", "Corruption 2" };

        startGameButton.Pressed += () => {
            if (ControlAssignment.PlayerCount() < 1) {
                // This error returns to this summary screen.
                errorScreen.ShowErrorAndReturnTo("\"You can't start a game unless there's at least one player.\" - Shakespeare probably", gameObject);
                return;
            }

            var levels = LobbyLevelSelect.GetLevels(LobbyGameMode.Mode);
            var currentLevel = levels[LobbyLevelSelect.Index];
            // Array.IndexOf uses equality, so only an exact level-name match is blocked.
            if (Array.IndexOf(unavailableLevels, currentLevel) != -1) {
                errorScreen.ShowErrorAndReturnTo("Hello lovely beta tester person!\n\n" +
                                                 "That level isn't finished yet so please select another. Sorry!",
                    levelSelectScreen.gameObject);
                return;
            }

            startGameButton.Text = "Loading…";
            LevelLoader.StartGame();
        };
    }
}
