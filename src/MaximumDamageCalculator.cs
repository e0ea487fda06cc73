/*
 * After one frame, this sums startingHealth over every Health that FindObjectsOfTypeAll returns,
 * which can include inactive objects. It skips player slots, objects that are not awake and those
 * that award no score, then publishes the total as MaximumDamage.
 */
using UnityEngine;
using System.Collections;

public class MaximumDamageCalculator : MonoBehaviour
{
    public static float MaximumDamage { get; private set; }
    IEnumerator Start()
    {
        yield return null;

        float maximumDamage = 0;
        foreach(var health in Resources.FindObjectsOfTypeAll<Health>())
        {
            // is a player slot
            if(health.GetComponent<ControlSlot>() != null)
                continue;

            // is not awake
            if(health.IsAwake == false)
                continue;

            // damaging it does not award score
            if (health.GetComponent<DamagingDoesNotAwardScore>() != null)
                continue;

            maximumDamage += health.startingHealth;
		}
        MaximumDamage = maximumDamage;
    }
}
