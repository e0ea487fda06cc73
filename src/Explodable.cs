using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Explodes when its object's [[Health]] is exhausted or [[Explode]] is called: raises [[Exploded]] at
/// once, spawns the explosion effect, and raises [[ExplosionFinished]] explosionDuration seconds later.
/// </summary>
public class Explodable : MonoBehaviour
{
    /// <summary>
    /// The effect spawned through the NetworkPool when exploding, if any.
    /// </summary>
    public GameObject explosion;
    public float explosionDuration = 1f;

    public event Action Exploded;
    public event Action ExplosionFinished;

    private void Awake()
    {
        var health = GetComponent<Health>();
        if (health != null)
            health.Exhausted += () => Explode(false, default(Vector3), default(Quaternion), null);
    }

    /// <summary>
    /// The effect goes at the given pose if atGivenPose, else at this object's; effect overrides the
    /// explosion prefab when not null.
    /// </summary>
    public void Explode(bool atGivenPose, Vector3 position, Quaternion rotation, GameObject effect)
    {
        if (Exploded != null)
            Exploded();

        if (effect == null)
            effect = explosion;
        if (effect != null)
        {
            var t = transform;
            NetworkPool.Spawn(effect, atGivenPose ? position : t.position, atGivenPose ? rotation : t.rotation);
        }

        StartCoroutine(Finish());
    }

    private IEnumerator Finish()
    {
        yield return new WaitForSeconds(explosionDuration);
        if (ExplosionFinished != null)
            ExplosionFinished();
    }
}
