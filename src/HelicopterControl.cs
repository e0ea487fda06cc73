/*
 * Flies a helicopter from a player's HelicopterInput: FixedUpdate turns the stick into clamped
 * velocity change, tilt and engine pitch, and Update hands control back through the ControlSlot on
 * exit.
 */
using UnityEngine;
using System.Linq;

public class HelicopterControl : MonoBehaviour {

	private const float maxAngle = 22.918312f;
	private const float smoothRotationTime = 0.45f;
	private static Vector2 maxVelocity = new Vector2(16, 8);
	private static Vector2 maxAcceleration = new Vector2(10, 10);

	private Vector2 movementControl = Vector2.zero;

	private HelicopterInput input;
	private bool controllerJustSet;
	private bool locallyControlled;
	public VehicleOccupant pilot;
	public HelicopterGunnerControl singlePlayerGunnerControl;
	private Rigidbody2D rigidbody2D;

	private AudioSource engineSound;

	private void Awake() {
		rigidbody2D = GetComponent<Rigidbody2D>();
		engineSound = GetComponent<AudioSource>();
		SetUnoccupiedEngineVolume();
	}

	private void SetController(GameObject player) {
		input = player.GetComponent<HelicopterInput>();
		input.SetUsed(true);
		if (IsPilotAlsoAGunner()) {
			singlePlayerGunnerControl.ProjectileLauncherInput = input;
		}
		pilot.SetController(player);
		pilot.enabled = true;
		
		controllerJustSet = true;
		locallyControlled = NetworkUtility.Offline || player.GetComponent<NetworkView>().isMine;
		engineSound.volume = 1f;
	}

	private void ClearController() {
		// Takes the launchers back only if they still hold the pilot's input.
		if (singlePlayerGunnerControl.ProjectileLauncherInput == input) {
			singlePlayerGunnerControl.ProjectileLauncherInput = null;
		}
		if (input != null) {
			input.SetUsed(false);
		}	
		input = null;
		pilot.enabled = false;
		SetUnoccupiedEngineVolume();
	}

	private void SetUnoccupiedEngineVolume() {
		engineSound.volume = 0.5f;
	}

	private void FixedUpdate() {
		// Without input, the last movement keeps driving the body until OnRespawned zeroes it.
		if (input != null) {
			movementControl = input.Movement;
		}
		
		Vector2 targetVelocity = Vector2.Scale(movementControl, maxVelocity);
		Vector2 deltaTargetVelocity = targetVelocity - rigidbody2D.velocity;
		Vector2 maxDeltaIncrement = maxAcceleration * Time.deltaTime;
		// Each axis moves at most maxAcceleration times the step; at a 0.02 step, stick (1,0) from
		// rest adds 0.2 to x on its way toward 16.
		Vector2 deltaVelocity = new Vector2(Mathf.Clamp(deltaTargetVelocity.x, -maxDeltaIncrement.x, maxDeltaIncrement.x), Mathf.Clamp(deltaTargetVelocity.y, -maxDeltaIncrement.y, maxDeltaIncrement.y));
		rigidbody2D.velocity += deltaVelocity;

		float angle = movementControl.x * maxAngle * -1;
		float angularVelocity = rigidbody2D.angularVelocity;
		// Only the angular velocity written back through ref is used; a positive stick x tilts
		// toward a negative angle.
		Mathf.SmoothDampAngle(rigidbody2D.rotation, angle, ref angularVelocity, smoothRotationTime);
		rigidbody2D.angularVelocity = angularVelocity;

		float throttle = Mathf.Min(1, movementControl.magnitude);
		// Magnitude is capped at 1, so pitch runs from 0.9 at rest to 1.1.
		engineSound.pitch = throttle * 0.2f + 0.9f;
	}

	private void Update () {
		if (input == null) {
			return;
		}
		if (Time.timeScale == 0) {
			return;
		}
		// controllerJustSet skips the first Update after SetController, so an Exit read on that
		// frame can't relinquish control.
		if (locallyControlled && input.Exit && !controllerJustSet) {
			GetComponent<ControlSlot>().RelinquishControl();
		}
		else {
			controllerJustSet = false;
		}
	}

	private void OnRespawned() {
		movementControl = Vector2.zero;
	}

	/// <summary>
	/// With one active player, the pilot's input also drives the gunner's launchers.
	/// </summary>
	public static bool IsPilotAlsoAGunner() {
		return Player.ActivePlayers.Count == 1;
	}

}
