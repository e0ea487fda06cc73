/*
 * Lets a player aim a cannon's pivot and hands that player's input to every projectile launcher
 * under it; exit input from a local controller gives up the control slot.
 */
using UnityEngine;

public class CannonControl : MonoBehaviour
{
	HelicopterGunnerInput input;
	bool controllerJustSet, locallyControlled;
	Transform pivot;
	ProjectileLauncher[] projectileLaunchers;
	ControlSlot pilotControlSlot;

	void Awake()
	{
		pivot = transform.Find("Pivot");
		projectileLaunchers = GetComponentsInChildren<ProjectileLauncher>(true);
	}

	void SetController(GameObject player)
	{
		input = player.GetComponent<HelicopterGunnerInput>();
		input.SetUsed(true);

		foreach(var launcher in projectileLaunchers)
		{
			launcher.Input = input;
		}

		locallyControlled = NetworkUtility.Offline || player.GetComponent<NetworkView>().isMine;
		controllerJustSet = true;
	}

	void ClearController()
	{
		if(input != null)
		{
			input.SetUsed(false);
		}
		input = null;

		foreach(var launcher in projectileLaunchers)
		{
			launcher.Input = input;
		}
	}

	void Update()
	{
		if(input == null || Time.timeScale == 0f)
		{
			return;
		}

		// controllerJustSet skips exit handling on the first frame after taking control, so the
		// same press cannot release it at once.
		if(locallyControlled && input.Exit && !controllerJustSet)
		{
			GetComponent<ControlSlot>().RelinquishControl();
			return;
		}

		Vector2 relativeAim = input.RelativeAim(pivot.position);
		// Atan2 turns the aim into degrees, so an aim of (0, 1) gives 90.
		pivot.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(relativeAim.y, relativeAim.x) * Mathf.Rad2Deg);

		controllerJustSet = false;
	}
}
