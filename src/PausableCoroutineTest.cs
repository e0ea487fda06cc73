/*
 * Runs a coroutine through PausableCoroutineRunner that logs the frame number every half second.
 */
using UnityEngine;
using System.Collections;

public class PausableCoroutineTest : MonoBehaviour
{
	IEnumerator SomeCoroutine()
	{
		while (true)
		{
			Debug.Log(Time.frameCount);
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void Awake()
	{
		// The runner is given this component as the owner, together with the endless logging
		// coroutine.
		PausableCoroutineRunner.StartPausableCoroutine(this, SomeCoroutine());
	}
}
