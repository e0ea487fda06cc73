/*
 * Caps network connections at four when the component awakes.
 */
using UnityEngine;

public class ConnectionLimitSetter : MonoBehaviour
{
    private void Awake()
    {
        Network.maxConnections = 4;
    }
}
