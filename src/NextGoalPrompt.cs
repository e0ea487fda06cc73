/*
 * Shows an end-of-game message on the attached text mesh and fades it in. The congratulation line
 * is picked if any locally active player among the four slots has finished every goal. Otherwise
 * it points to the achievements, with an extra line in front at Expert difficulty or above. The
 * text starts invisible, waits five seconds, then fades to its authored alpha over five more
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class NextGoalPrompt : MonoBehaviour {
    IEnumerator Start() {
        var textMesh = GetComponent<tk2dTextMesh>();

        bool anyPlayerCompletedAllGoals = false;
        var totalGoalCount = Goals.Instance.GetTotalGoalCount();
        for (int playerIndex = 0; playerIndex < 4; ++playerIndex) {
            if (!ControlAssignment.IsPlayerActiveLocally(playerIndex))
                continue;
            var goalsDone = Goals.Instance.GetPlayerGoalDoneCount(ControlAssignment.GetLocalPlayerID(playerIndex));
            if (goalsDone == totalGoalCount) {
                anyPlayerCompletedAllGoals = true;
                break;
            }
        }

        string promptText;
        if (anyPlayerCompletedAllGoals) {
            promptText = "You have completed all achievements! We are truly impressed!";
        } else {
            promptText = "Check out the achievements for more challenges!";
            if (LevelLoader.Difficulty >= Difficulty.Expert)
                promptText = "You are officially a Stick 'Em Up 2 Expert!\n" + promptText;
        }
        textMesh.text = promptText;

        var color = textMesh.color;
        var finalAlpha = color.a;
        color.a = 0;
        textMesh.color = color;

        yield return new WaitForSeconds(5);

        var startTime = Time.timeSinceLevelLoad;
        while (true) {
            // At 2.5 s into the fade, progress is 0.5, so alpha is half its authored value; Min
            // caps it at 1.
            var progress = (Time.timeSinceLevelLoad - startTime) / 5;
            color.a = Mathf.Min(progress, 1) * finalAlpha;
            textMesh.color = color;
            if (progress >= 1) break;
            yield return null;
        }
    }
}
