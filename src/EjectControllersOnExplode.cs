using UnityEngine;

/// <summary>
/// Makes every [[ControlSlot]] in the children relinquish control when the Explodable component raises an
/// [[Exploded]] event.
/// </summary>
public class EjectControllersOnExplode : MonoBehaviour, ServerOnly
{
    private void Start()
    {
        // Collected once at Start, so control slots added later are not ejected; slots destroyed
        // since then are skipped.
        ControlSlot[] controlSlots = GetComponentsInChildren<ControlSlot>();
        GetComponent<Explodable>().Exploded += () =>
        {
            foreach (ControlSlot controlSlot in controlSlots)
            {
                if (controlSlot == null)
                    continue;
                
                controlSlot.RelinquishControl();
            }
        };
    }
}
