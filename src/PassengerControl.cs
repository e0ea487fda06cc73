/*
 * Lets a player take this passenger slot only while the root ControlSlot is not
 * AvailableForControl, and gives control up when a locally controlled passenger presses Exit.
 */
using UnityEngine;

public class PassengerControl : MonoBehaviour, ControlSlot.EligibilityChecker {
    PassengerInput input;
    bool controllerJustSet;
    bool locallyControlled;
    ControlSlot pilotControlSlot;

    void Awake() {
        GetComponent<ControlSlot>().AddEligibilityChecker(this);
        pilotControlSlot = transform.root.GetComponent<ControlSlot>();
    }

    void SetController(GameObject player) {
        input = player.GetComponent<PassengerInput>();
        input.SetUsed(true);
        locallyControlled = NetworkUtility.Offline || player.GetComponent<NetworkView>().isMine;
        controllerJustSet = true;
    }

    void ClearController() {
        if (input != null)
            input.SetUsed(false);
        input = null;
    }

    void Update() {
        if (input == null)
            return;
        if (Time.timeScale == 0)
            return;
        // controllerJustSet skips the first unpaused frame after a controller is set, so an Exit
        // input already held then does not eject the passenger at once.
        if (locallyControlled && input.Exit && !controllerJustSet) {
            GetComponent<ControlSlot>().RelinquishControl();
        } else {
            controllerJustSet = false;
        }
    }

    public bool CanControl(GameObject player, ControlSlot slot) {
        return !pilotControlSlot.AvailableForControl;
    }
}
