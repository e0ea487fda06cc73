/*
 * Lets subclasses apply a charge time, either directly or through an RPC that only the object's
 * owner may trigger.
 */
using UnityEngine;

public abstract class Chargeable : MonoBehaviour
{
    public abstract void SetChargeTime(float chargeTime);

    [RPC]
    void SetChargeTimeRPC(float chargeTime, NetworkMessageInfo info)
    {
        // Calls from anyone but the owner are dropped.
        if (!NetworkUtility.IsFromOwner(info, GetComponent<NetworkView>()))
        {
            return;
        }

        SetChargeTime(chargeTime);
    }
}
