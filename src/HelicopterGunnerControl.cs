/*
 * Lets a gunner aim the helicopter's child launchers: ProjectileLauncherInput pushes the input
 * into each launcher, and Update turns this object toward the aim. The seat opens only once the
 * pilot slot is unavailable.
 */
using UnityEngine;

public class HelicopterGunnerControl : MonoBehaviour, ControlSlot.EligibilityChecker {

	private ProjectileLauncher[] projectileLaunchers;
	private ControlSlot pilotControlSlot;
	public VehicleOccupant gunner;
	private HelicopterGunnerInput helicopterGunnerInput;
	private bool controllerJustSet;
	private bool locallyControlled;

	ProjectileLauncherInput projectileLauncherInput;

	public ProjectileLauncherInput ProjectileLauncherInput {
		get {
			return projectileLauncherInput;
		}
		set {
			projectileLauncherInput = value;
			// Launchers include inactive children, so each one receives the input, and null
			// detaches them all.
			foreach (var launcher in projectileLaunchers) {
				launcher.Input = value;
			}
		}
	}

	private void Awake() {
		var myTransform = transform;
		projectileLaunchers = myTransform.GetComponentsInChildren<ProjectileLauncher>(true);
		GetComponent<ControlSlot>().AddEligibilityChecker(this);
		// The root's ControlSlot is the pilot seat that CanControl checks.
		pilotControlSlot = myTransform.root.GetComponent<ControlSlot>();
	}

	private void SetController(GameObject player) {
		helicopterGunnerInput = player.GetComponent<HelicopterGunnerInput>();
		helicopterGunnerInput.SetUsed(true);
		ProjectileLauncherInput = helicopterGunnerInput;
		gunner.SetController(player);
		gunner.enabled = true;
		locallyControlled = NetworkUtility.Offline || player.GetComponent<NetworkView>().isMine;
		controllerJustSet = true;
	}

	private void ClearController() {
		if (helicopterGunnerInput != null) {
			helicopterGunnerInput.SetUsed(false);
		}
		helicopterGunnerInput = null;
		ProjectileLauncherInput = helicopterGunnerInput;
		gunner.enabled = false;
	}

	private void Update () {
		if (Time.timeScale == 0) {
			return;
		}
		// Exit is ignored in the first Update after SetController and on machines that don't own
		// the gunner.
		if (helicopterGunnerInput != null && locallyControlled && helicopterGunnerInput.Exit && !controllerJustSet) {
			GetComponent<ControlSlot>().RelinquishControl();
		}
		else {
			if (projectileLauncherInput != null) {
				var myTransform = transform;
				var aim = projectileLauncherInput.RelativeAim(myTransform.position);
				// Points the local x axis along the aim; an aim of (0,1) gives 90 degrees.
				myTransform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(aim.y, aim.x)*Mathf.Rad2Deg);
			}
			controllerJustSet = false;
		}
	}

	public bool CanControl (GameObject player, ControlSlot slot) {
		// Allows the gunner seat only while the pilot slot reports it is not available for
		// control.
		return !pilotControlSlot.AvailableForControl;
	}
}
