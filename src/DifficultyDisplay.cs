/*
 * Shows the current lobby difficulty as a name and by moving one star into the selected pose,
 * redoing this only when the level changes.
 */
using UnityEngine;

public class DifficultyDisplay : MonoBehaviour
{
    private static string[] difficultyNames = new[] { "Beginner", "Regular", "Expert" };

    public tk2dTextMesh label;
    public SmoothDampTowards[] stars;

    private Vector3 selectedStarPosition;
    private Vector3 deselectedStarPosition;
    /// <summary>
    /// Starts at an impossible level so the first Update always applies.
    /// </summary>
    private int lastDifficulty = int.MinValue;

	private void Awake()
	{
        deselectedStarPosition = stars[0].transform.localPosition;
        selectedStarPosition = stars[1].transform.localPosition;
	}

	private void Update()
	{
        var difficultyLevel = LobbyDifficulty.DifficultyLevel;
        if (difficultyLevel == lastDifficulty)
            return;

        lastDifficulty = difficultyLevel;

        // Level plus one indexes both the star array and the name list.
        var difficultyIndex = difficultyLevel + 1;

        var starCount = stars.Length;
        for (int i = 0; i < starCount; i++)
            stars[i].Target = i == difficultyIndex ? selectedStarPosition : deselectedStarPosition;

        label.text = difficultyNames[difficultyIndex];
	}
}
