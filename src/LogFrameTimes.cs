/*
 * Logs the real elapsed time between consecutive frames, using a coroutine that resumes once per
 * frame.
 */
using System.Collections;
using UnityEngine;

public class LogFrameTimes : MonoBehaviour
{
	IEnumerator Start()
	{
		// The first interval is seeded by subtracting deltaTime, so the first log is not zero.
		var lastFrameNow = Time.realtimeSinceStartup - Time.deltaTime;

		while (true)
		{
			var now = Time.realtimeSinceStartup;

			Debug.Log(Time.frameCount + " " + (now - lastFrameNow));

			lastFrameNow = now;

			yield return null;
		}
	}
}
