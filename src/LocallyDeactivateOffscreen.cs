/*
 * Hands an object to LocalOffScreenReactivator for disabling when this transform is off screen,
 * starting ten updates after OnLoadedLevelEverywhere; until that call it never checks.
 */
using UnityEngine;

public class LocallyDeactivateOffscreen : MonoBehaviour
{
    public GameObject toDeactivate;
    public float radius = 10;

    /// <summary>
    /// A value of -1 means waiting for the level-loaded call, a positive value counts down, and 0
    /// means check on every update.
    /// </summary>
    int framesUntilReady = -1;

    void Awake()
    {
        if (toDeactivate == null)
        {
            toDeactivate = transform.root.gameObject;
        }
    }

    void OnLoadedLevelEverywhere()
    {
        framesUntilReady = 10;
    }

    void Update()
    {
        if (framesUntilReady == 0)
        {
            Transform cachedTransform = transform;

            if (!LocalOffScreenReactivator.IsOnScreen(cachedTransform.position, radius))
            {
                LocalOffScreenReactivator.Deactivate(toDeactivate, radius, cachedTransform);
            }
        }
        else if (framesUntilReady > 0)
        {
            framesUntilReady--;
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
