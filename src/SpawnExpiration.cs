using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Raises [[Expired]] lifetime seconds after its object is spawned or enabled.
/// </summary>
public class SpawnExpiration : MonoBehaviour
{
    public float lifetime = 3f;

    public event Action Expired;

    private void OnEnable()
    {
        StartCoroutine(Expire());
    }

    private IEnumerator Expire()
    {
        yield return new WaitForSeconds(lifetime);
        if (Expired != null)
            Expired();
    }
}
