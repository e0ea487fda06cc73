/*
 * Drives a 2D car with wheel joints. Each physics step it spins the wheels toward the target
 * speed, pushes body and wheels with acceleration limited by how many wheels are grounded, and
 * adds steering torque. It also counts half flips in the air to award goals on an upright landing.
 * It holds back the team vehicle layer until no other active car is close.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarControl : MonoBehaviour
{
	/// <summary>
	/// Every enabled car, used for the proximity check before the team layer is applied.
	/// </summary>
	static List<CarControl> activeCars = new List<CarControl>(4);

	public float maxSpeed = 18f, maxAcceleration = 18f, maxDeceleration = 18f, maxAngularAcceleration = 270f,
		accelerationBodyTorqueFactor = 0.25f;
	public VehicleOccupant driver;
	CarInput input;
	bool controllerJustSet, locallyControlled;
	float desiredSpeedControl, desiredClockwiseRotationControl;
	WheelJoint2D[] wheels;
	float[] wheelCircumferences;
	Rigidbody2D body;
	AudioSource engineSound;
	int layerWhenUnoccupied;
	int? layerToSet;
	bool lastAirborne;
	int halfFlips;
	bool lastUpsideDown;

	void Awake()
	{
		wheels = GetComponents<WheelJoint2D>();

		int wheelCount = wheels.Length;
		wheelCircumferences = new float[wheelCount];
		for(int i = 0; i < wheelCount; i++)
		{
			float radius = wheels[i].connectedBody.GetComponent<CircleCollider2D>().radius;
			wheelCircumferences[i] = 2f * Mathf.PI * radius;
		}

		body = GetComponent<Rigidbody2D>();
		engineSound = GetComponent<AudioSource>();
		layerWhenUnoccupied = gameObject.layer;

		ClearController();
	}

	void OnEnable()
	{
		activeCars.Add(this);
	}

	void OnDisable()
	{
		activeCars.Remove(this);
	}

	void SetController(GameObject player)
	{
		input = player.GetComponent<CarInput>();
		input.SetUsed(true);

		driver.SetController(player);
		driver.enabled = true;

		controllerJustSet = true;
		locallyControlled = NetworkUtility.Offline || player.GetComponent<NetworkView>().isMine;

		engineSound.volume = 1f;

		Utility.SetLayerIncludingAllChildren(gameObject, layerWhenUnoccupied);
		layerToSet = Utility.Layers.TeamVehicles(player.GetComponent<Player>().TeamIndex);
	}

	void ClearController()
	{
		if(input != null)
		{
			input.SetUsed(false);
		}
		input = null;

		driver.enabled = false;

		desiredSpeedControl = 0f;
		desiredClockwiseRotationControl = 0f;

		engineSound.volume = 0f;

		Utility.SetLayerIncludingAllChildren(gameObject, layerWhenUnoccupied);
		layerToSet = null;
	}

	void FixedUpdate()
	{
		if(input != null)
		{
			desiredSpeedControl = input.DesiredSpeed;
			desiredClockwiseRotationControl = input.ClockwiseRotation;
		}

		float desiredSpeed = desiredSpeedControl * maxSpeed;

		// Change velocity.
		int wheelCount = wheels.Length;
		int wheelsTouchingTrackCount = 0;
		for(int i = 0; i < wheelCount; i++)
		{
			// Speed over circumference gives turns per second, and -360 turns that into degrees
			// per second, negative for clockwise: speed 18 on a wheel of radius 0.5 is about 5.73
			// turns, or -2063 degrees per second.
			float desiredWheelAngularSpeed = desiredSpeed / wheelCircumferences[i];
			float desiredAngularVelocity = -360f * desiredWheelAngularSpeed;
			WheelJoint2D wheel = wheels[i];

			// But don't slow the wheels down below the velocity that we want.
			float currentAngularVelocity = wheel.connectedBody.angularVelocity;
			// Vetoed when the wheel already spins the same way and faster, so the wheels never
			// brake the car.
			bool vetoChange = (SignOrZero(currentAngularVelocity) == SignOrZero(desiredAngularVelocity) &&
				Mathf.Abs(currentAngularVelocity) > Mathf.Abs(desiredAngularVelocity));
			if(!vetoChange)
			{
				wheel.connectedBody.angularVelocity = desiredAngularVelocity;
			}

			// Contact with any layer except layer 29 counts as grounded.
			if(wheel.connectedBody.IsTouchingLayers(~(1 << 29)))
			{
				wheelsTouchingTrackCount++;
			}
		}

		var thisTransform = transform;
		float currentSpeed = thisTransform.InverseTransformVector(body.velocity).x;

		bool changeNeedsForce = (SignOrZero(currentSpeed) != SignOrZero(desiredSpeed));
		// When the sign is the same and the car is already faster, no force is applied and the car
		// coasts down. A sign change, including from or to zero, uses maxDeceleration.
		bool vetoChangeForce = !changeNeedsForce && Mathf.Abs(currentSpeed) > Mathf.Abs(desiredSpeed);

		if(!vetoChangeForce)
		{
			float speedChange = desiredSpeed - currentSpeed;
			float speedChangeSpeed = speedChange / Time.deltaTime;
			float maxCarAcceleration = (changeNeedsForce ? maxDeceleration : maxAcceleration);
			float airFactor = (float)wheelsTouchingTrackCount / (float)wheelCount;
			float speedChangeAcceleration = maxCarAcceleration * airFactor;
			// Example: desired 18, current 10 and a step of 0.02 give 400, capped to 18 with both
			// of two wheels down or 9 with one; the sign of the change is kept.
			float speedChangeToUse = Mathf.Min(Mathf.Abs(speedChangeSpeed), speedChangeAcceleration) * Mathf.Sign(speedChangeSpeed);
			var forceVector = thisTransform.TransformVector(new Vector2(speedChangeToUse, 0f));

			// Scaling by mass gives the body and each wheel the same acceleration.
			body.AddForce(body.mass * forceVector);

			for(int i = 0; i < wheelCount; i++)
			{
				var wheel = wheels[i].connectedBody;
				wheel.AddForce(wheel.mass * forceVector);
			}

			body.AddTorque(speedChangeToUse * body.mass * accelerationBodyTorqueFactor);
		}

		// Count/check flips.
		bool airborne = (wheelsTouchingTrackCount == 0 && !body.IsTouchingLayers());
		// Airborne means no grounded wheel and a body touching nothing. Each switch between
		// upright and upside down (beyond 90 degrees either way) counts one half flip, and the
		// count restarts on takeoff.
		if(airborne)
		{
			// Is upside-down?
			bool upsideDown;
			float normalizedRotation = Mathf.DeltaAngle(0f, body.rotation);
			upsideDown = (normalizedRotation < -90f || normalizedRotation > 90f);

			if(!lastAirborne)
			{
				lastUpsideDown = upsideDown;
				halfFlips = 0;
			}
			else if(lastUpsideDown != upsideDown)
			{
				halfFlips++;
				lastUpsideDown = upsideDown;
			}
		}
		else if(lastAirborne)
		{
			bool landedNearlyUpright;
			float normalizedRotation = Mathf.DeltaAngle(0f, body.rotation);
			// Four half flips are two full turns, hence 720, and eight give 1440. The car must be
			// driven and must land within 60 degrees of upright.
			landedNearlyUpright = (normalizedRotation >= -60f && normalizedRotation <= 60f);

			// We're newly grounded.
			if(input != null && halfFlips >= 4 && landedNearlyUpright)
			{
				int playerIndex = input.GetComponent<Player>().PlayerIndex;
				var goals = Goals.Instance;
				goals.GoalDone(playerIndex, "rover 720");
				if(halfFlips >= 8)
				{
					goals.GoalDone(playerIndex, "rover 1440");
				}
			}
		}
		lastAirborne = airborne;

		// Change rotation.
		float desiredBodyAngularVelocity = -desiredClockwiseRotationControl * maxAngularAcceleration;

		// Positive clockwise control gives negative angular velocity, since positive is
		// counterclockwise in Unity 2D.
		body.angularVelocity += desiredBodyAngularVelocity * Time.deltaTime;

		// Engine sounds.
		float absDesiredSpeedControl = Mathf.Clamp01(Mathf.Abs(desiredSpeedControl));
		// Pitch runs from 0.48 at idle to 0.65 at full control.
		engineSound.pitch = absDesiredSpeedControl * 0.17f + 0.48f;

		// Unset the layer if not too many other cars are nearby.
		if(layerToSet != null)
		{
			bool tooManyNearbyCars = false;

			const float tooCloseDistance = 10f;
			Vector2 ourPosition = transform.position;

			for(int i = 0, count = activeCars.Count; i < count; i++)
			{
				var car = activeCars[i];
				if(car == this)
				{
					continue;
				}

				Vector2 position = car.transform.position;
				float sqrDistance = (position - ourPosition).sqrMagnitude;
				// Compares squared distances, so a distance of 10 becomes 100.
				if(sqrDistance < tooCloseDistance * tooCloseDistance)
				{
					tooManyNearbyCars = true;
					break;
				}
			}

			if(!tooManyNearbyCars)
			{
				Utility.SetLayerIncludingAllChildren(gameObject, layerToSet.Value);
				layerToSet = null;
			}
		}
	}

	// Sign-or-zero.
	float SignOrZero(float f)
	{
		// Unlike Mathf.Sign, which returns 1 for zero, this maps zero to 0, so a stopped wheel or
		// car differs in sign from any motion.
		return (f == 0f ? 0f : (f > 0f ? 1f : -1f));
	}

	void Update()
	{
		if(input == null || Time.timeScale == 0f)
		{
			return;
		}

		if(locallyControlled && input.Exit && !controllerJustSet)
		{
			GetComponent<ControlSlot>().RelinquishControl();
			return;
		}

		controllerJustSet = false;
	}

	void OnRespawned()
	{
		desiredSpeedControl = 0f;
		desiredClockwiseRotationControl = 0f;
	}
}
