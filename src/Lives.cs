using UnityEngine;

/// <summary>
/// A co-op player's spare lives. A [[Health]] linked to them spends one when exhausted and refills at its next Update.
/// </summary>
public class Lives : MonoBehaviour
{
    public int startingLives = 3;

    public int Remaining { get; private set; }

    private void Awake()
    {
        Remaining = startingLives;
    }

    /// <summary>
    /// Takes one life; false when none is left.
    /// </summary>
    public bool Spend()
    {
        if (Remaining == 0)
            return false;
        Remaining--;
        return true;
    }
}
