/*
 * Logs the frame, the object name and the local distance from the parent after each frame's
 * updates.
 */
using UnityEngine;

public class LogDistanceToParent : MonoBehaviour
{
	void LateUpdate()
	{
		Debug.Log(Time.frameCount + " " + transform.name + " " + transform.localPosition.magnitude);
	}
}
