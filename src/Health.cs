using System;
using UnityEngine;

/// <summary>
/// Takes damage and raises [[Damaged]] with the amount taken and, once it reaches zero, [[Exhausted]].
/// Linked to [[Lives]], it spends a life instead and stays exhausted, so further damage is ignored, until its next
/// Update, which refills it and sends OnRespawned to its hierarchy.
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
    private bool respawning;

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

    private void Update()
    {
        if (!respawning)
            return;
        respawning = false;
        Remaining = startingHealth;
        BroadcastMessage("OnRespawned", SendMessageOptions.DontRequireReceiver);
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
            respawning = true;
        else if (Exhausted != null)
            Exhausted();
    }
}
