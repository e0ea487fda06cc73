using System;
using UnityEngine;

/// <summary>
/// Takes damage and raises [[Damaged]] with the amount taken and, once it reaches zero, [[Exhausted]].
/// Linked to [[Lives]], it spends a life instead, refills and sends OnRespawned to its hierarchy.
/// </summary>
public class Health : MonoBehaviour
{
    public float startingHealth = 100f;

    public event Action<float> Damaged;
    public event Action Exhausted;

    public float Remaining { get; private set; }
    public bool IsExhausted { get { return Remaining <= 0; } }

    /// <summary>
    /// False for a Health that was never woken, such as one on a prefab.
    /// </summary>
    public bool IsAwake { get; private set; }

    private Lives lives;

    private void Awake()
    {
        IsAwake = true;
        Remaining = startingHealth;
    }

    /// <summary>
    /// A pooled object comes back with full health.
    /// </summary>
    private void OnSpawned()
    {
        Remaining = startingHealth;
    }

    public void LinkTo(Lives lives)
    {
        this.lives = lives;
    }

    public void Damage(float amount)
    {
        if (IsExhausted)
            return;
        float before = Remaining;
        Remaining = Mathf.Max(0, before - amount);
        if (Damaged != null)
            Damaged(before - Remaining);
        if (!IsExhausted)
            return;

        if (lives != null && lives.Spend())
        {
            Remaining = startingHealth;
            BroadcastMessage("OnRespawned", SendMessageOptions.DontRequireReceiver);
        }
        else if (Exhausted != null)
            Exhausted();
    }
}
