/*
 * Eases the time scale toward 0.4 over about a quarter second, using unscaled time so the slowdown
 * doesn't slow itself, and restores 1 when destroyed.
 */
using UnityEngine;

public class EndOfLevelTimeSlower : MonoBehaviour
{
    private const float targetScale = 0.4f;
    private const float changeTime = 0.25f;
    
    private float scaleVelocity;

    private void Update()
    {
        Time.timeScale = Mathf.SmoothDamp(Time.timeScale, targetScale, ref scaleVelocity, changeTime,
            Mathf.Infinity, Time.unscaledDeltaTime);
    }

    private void OnDestroy()
    {
        Time.timeScale = 1f;
    }
}
