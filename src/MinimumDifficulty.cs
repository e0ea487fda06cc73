/*
 * Destroys its whole GameObject in Awake when the difficulty is below the minimum.
 */
using UnityEngine;

public class MinimumDifficulty : MonoBehaviour {

    public int minimumDifficultyLevel;

    void Awake()
    {
        if (LevelLoader.Difficulty < minimumDifficultyLevel)
        {
            Destroy(gameObject);
        }
    }
}
