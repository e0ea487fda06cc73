/*
 * Advances the lobby difficulty by one on each button press, wrapping from Expert back to
 * Beginner.
 */
using UnityEngine;

public class CycleDifficulty : MonoBehaviour
{
	private void Start()
	{
        GetComponent<Button>().Pressed += () =>
        {
            int dl = LobbyDifficulty.DifficultyLevel;
            if (dl == Difficulty.Expert)
                dl = Difficulty.Beginner;
            else
                dl++;
            LobbyDifficulty.DifficultyLevel = dl;
        };
	}
}
