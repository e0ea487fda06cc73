/*
 * Logs the average speed of the object over fixed time windows, using the summed per-axis absolute
 * displacement.
 */
using UnityEngine;

public class Speedometer : MonoBehaviour
{
	public float timeInterval = 1;
	
	Transform t;
	Vector3 lastPosition;
	Vector3 intervalDistance;
	float time;
	
	void Start()
	{
		t = transform;
		lastPosition = t.position;
	}
	
	void Update()
	{
		var pos = t.position;
		var diff = pos - lastPosition;
		lastPosition = pos;
		// Absolute values are used, so back-and-forth motion adds to the distance instead of
		// cancelling out.
		intervalDistance += new Vector3(Mathf.Abs(diff.x), Mathf.Abs(diff.y), Mathf.Abs(diff.z));
		time += Time.deltaTime;
		
		if (time >= timeInterval)
		{
			// Dividing by the full elapsed time gives the mean speed per axis over the window.
			var speed = intervalDistance / time;
			
			Debug.Log("Speed: " + speed + " " + speed.magnitude);
			
			intervalDistance = Vector3.zero;
			// Subtracting the interval keeps the overshoot. With time 1.03 and an interval of 1,
			// the next window starts at 0.03.
			time -= timeInterval;
		}
	}
}
