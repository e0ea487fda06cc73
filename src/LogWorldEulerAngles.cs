/*
 * Logs the frame, the object name and the world rotation as Euler angles after each frame's
 * updates.
 */
using UnityEngine;

public class LogWorldEulerAngles : MonoBehaviour
{
	void LateUpdate()
	{
		Debug.Log(Time.frameCount + " " + transform.name + " " + transform.rotation.eulerAngles);
	}
}
