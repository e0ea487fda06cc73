/*
 * Logs the frame and the intruding object's name for both 3D and 2D trigger entries.
 */
using UnityEngine;

public class LogTriggerEnter : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		Log(other.gameObject);
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		Log(other.gameObject);
	}

	void Log(GameObject go)
	{
		Debug.Log(Time.frameCount + " triggered by " + go.name);
	}
}
