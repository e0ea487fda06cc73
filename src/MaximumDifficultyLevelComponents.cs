/*
 * Destroys the listed components during Awake when LevelLoader.Difficulty is above
 * maximumDifficultyLevel; equal difficulty keeps them.
 */
using UnityEngine;

public class MaximumDifficultyLevelComponents : MonoBehaviour
{
    public int maximumDifficultyLevel;
    public Component[] components;

    void Awake()
    {
        if (LevelLoader.Difficulty <= maximumDifficultyLevel) return;

        foreach (var component in components)
        {
            Destroy(component);
        }
    }
}
