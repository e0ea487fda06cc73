/*
 * Fans each multiple-instance processor on the object out to instance indices 0 through 10, then
 * removes itself.
 */
using UnityEngine;

public class MultipleInstanceRoleInputSpawner : MonoBehaviour
{
    void Awake()
    {
        GameObject go = gameObject;
        // GetComponents returns an array taken before the loop, so the copies added inside it are
        // not visited again.
        foreach (var instance in GetComponents<MultipleInstanceProcessor>())
        {
            instance.InstanceIndex = 0;
            var type = instance.GetType();
            // Indices 1 to 10 plus index 0 cover the 11 slots that XboxishGamepad builds.
            for (int i = 1; i < 11; ++i)
                (go.AddComponent(type) as MultipleInstanceProcessor).InstanceIndex = i;
        }

        Destroy(this);
    }
}
