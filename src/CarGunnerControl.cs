/*
 * Runs a gunner seat on a car. Once the seat has an occupant, the weapon and an IK component are
 * built, and the seated player's input then aims the weapon each frame and feeds its launcher. The
 * seat can be taken only while the root's driver slot is unavailable.
 */
using UnityEngine;

[RequireComponent(typeof(VehicleOccupant))]
public class CarGunnerControl : MonoBehaviour, ControlSlot.EligibilityChecker
{
	public string weaponName;
	VehicleOccupant gunner;
	HelicopterGunnerInput gunnerInput;
	ProjectileLauncherInput projectileLauncherInput;
	bool controllerJustSet, locallyControlled;
	ProjectileLauncher projectileLauncher;
	Transform weaponPivot;
	Vector3 correctedAim = new Vector3(1, 0, 0);
	VehicleOccupantIK ik;
	ControlSlot driverControlSlot;

	void Awake()
	{
		GetComponent<ControlSlot>().AddEligibilityChecker(this);
		driverControlSlot = transform.root.GetComponent<ControlSlot>();

		gunner = GetComponent<VehicleOccupant>();
	}

	void SetController(GameObject player)
	{
		gunnerInput = player.GetComponent<HelicopterGunnerInput>();
		gunnerInput.SetUsed(true);
		projectileLauncherInput = gunnerInput;
		// Before Update has built the weapon, the launcher takes the input once it is built.
		if(projectileLauncher != null)
		{
			projectileLauncher.Input = projectileLauncherInput;
		}

		gunner.SetController(player);
		gunner.enabled = true;

		locallyControlled = NetworkUtility.Offline || player.GetComponent<NetworkView>().isMine;
		controllerJustSet = true;
	}

	void ClearController()
	{
		if(gunnerInput != null)
		{
			gunnerInput.SetUsed(false);
		}
		gunnerInput = null;
		projectileLauncherInput = gunnerInput;
		if(projectileLauncher != null)
		{
			projectileLauncher.Input = projectileLauncherInput;
		}

		gunner.enabled = false;
	}

	void Update()
	{
		if(Time.timeScale == 0f)
		{
			return;
		}

		if(projectileLauncher == null)
		{
			Transform gunner = this.gunner.Occupant;
			// Until the seat has an occupant there is nothing to attach the weapon to, so the
			// frame ends here.
			if(gunner == null)
			{
				return;
			}
			GameObject gunnerGameObject = gunner.gameObject;

			ik = gunnerGameObject.AddComponent<VehicleOccupantIK>();

			var pivots = CharacterControl2D.GetWeaponPivots(gunner);
			weaponPivot = CharacterControl2D.SetUpNewWeapon(pivots, weaponName, out ik.leftHand, out ik.rightHand);
			projectileLauncher = Utility.GetComponentInChildren<ProjectileLauncher>(weaponPivot, true);
			projectileLauncher.Input = projectileLauncherInput;
		}

		if(gunnerInput != null)
		{
			// Exit is ignored on the first frame after taking the seat, so the press that took it
			// cannot release it.
			if(locallyControlled && gunnerInput.Exit && !controllerJustSet)
			{
				GetComponent<ControlSlot>().RelinquishControl();
				return;
			}
		}

		if(projectileLauncherInput != null)
		{
			Vector3 pivot = weaponPivot.position;
			Vector2 relativeAim = projectileLauncherInput.RelativeAim(pivot);
			// The corrected aim carries over between frames in correctedAim and also sets the IK
			// look target 20 units along it.
			CharacterControl2D.CorrectAndSetAim(relativeAim, ref correctedAim, weaponPivot, pivot, true, true);

			// Update IK.
			ik.lookAtPosition = pivot + 20f * correctedAim;
		}

		controllerJustSet = false;
	}

	/// <summary>
	/// Eligible only while the root's ControlSlot is unavailable for control.
	/// </summary>
	public bool CanControl(GameObject player, ControlSlot slot)
	{
		// Only control if driver is not.
		return !driverControlSlot.AvailableForControl;
	}
}
