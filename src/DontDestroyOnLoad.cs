/*
 * Keeps this GameObject alive across scene loads from the moment it wakes.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
