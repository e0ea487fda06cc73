using System;
using UnityEngine;

/// <summary>
/// Put on an enemy: announces it through [[NewEnemy]] when it starts, so the level's end can destroy it.
/// </summary>
public class EnemyRegistrar : MonoBehaviour
{
    public static event Action<GameObject> NewEnemy;

    private void Start()
    {
        if (NewEnemy != null)
            NewEnemy(gameObject);
    }
}
