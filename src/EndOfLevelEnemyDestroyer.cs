/*
 * Records the root object of every enemy that EnemyRegistrar announces. When the level completes,
 * it deals maximum damage to each recorded root that still exists, is active and has a Health
 * component.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndOfLevelEnemyDestroyer : MonoBehaviour, ServerOnly
{
    private void Awake()
    {
        EnemyRegistrar.NewEnemy += NewEnemy;
        LevelComplete.Complete += LevelCompleted;
    }

    private void OnDestroy()
    {
        // Both events are static, so they must be unsubscribed here or they would keep calling
        // this destroyed instance.
        EnemyRegistrar.NewEnemy -= NewEnemy;
        LevelComplete.Complete -= LevelCompleted;
    }

    private List<GameObject> enemies = new List<GameObject>();

    private void NewEnemy(GameObject enemy)
    {
        // Roots are not deduplicated, so an enemy announced twice is damaged twice.
        enemies.Add(enemy.transform.root.gameObject);
    }

    private void LevelCompleted()
    {
        foreach (GameObject enemy in enemies)
        {
            if (enemy == null)
                continue;
            if (!enemy.activeSelf)
                continue;

            Health health = enemy.GetComponent<Health>();
            if (health == null)
                continue;

            health.Damage(float.MaxValue);
        }
    }
}
