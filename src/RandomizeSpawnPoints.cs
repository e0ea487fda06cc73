using UnityEngine;

/// <summary>
/// Marks "/Player Spawn Points" of a campaign level whose players start at shuffled points.
/// </summary>
public class RandomizeSpawnPoints : MonoBehaviour {}
