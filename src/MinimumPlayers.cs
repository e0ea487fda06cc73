/*
 * Destroys its GameObject in Awake when LevelLoader.PlayerCount is below minimumPlayers.
 */
using UnityEngine;

public class MinimumPlayers : MonoBehaviour {

    public int minimumPlayers = 2;

    void Awake()
    {
        if (LevelLoader.PlayerCount < minimumPlayers)
        {
            Destroy(gameObject);
        }
    }
}
