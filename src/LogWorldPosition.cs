/*
 * Logs the frame, the object name and the world position after each frame's updates.
 */
using UnityEngine;

public class LogWorldPosition : MonoBehaviour
{
	void LateUpdate()
	{
		Debug.Log(Time.frameCount + " " + transform.name + " " + LongString(transform.position));
	}

	/// <summary>
	/// Builds the string from the raw float components rather than from Vector3's own formatting.
	/// </summary>
	public static string LongString(Vector3 v)
	{
		return "(" + v.x + ", " + v.y + ", " + v.z + ")";
	}
}
