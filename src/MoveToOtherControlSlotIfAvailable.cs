/*
 * While the local player controls this slot, asks for the other slot on the controller's behalf
 * whenever that slot is available. By default the other slot is the root's ControlSlot.
 */
using UnityEngine;

[RequireComponent(typeof(ControlSlot))]
public class MoveToOtherControlSlotIfAvailable : MonoBehaviour
{
    public ControlSlot otherControlSlot;

    ControlSlot controlSlot;

    void Awake()
    {
        controlSlot = GetComponent<ControlSlot>();

        if (otherControlSlot == null)
        {
            otherControlSlot = transform.root.GetComponent<ControlSlot>();
        }
    }

    void Update()
    {
        if (controlSlot.AvailableForControl || !controlSlot.IsControlledBy(Network.player))
        {
            return;
        }

        if (otherControlSlot.AvailableForControl)
        {
            otherControlSlot.SendRequestForControlFrom(controlSlot.Controller);
        }
    }
}
