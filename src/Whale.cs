/*
 * Cycles a Rigidbody2D between its starting height and a raised offset. It waits startWaitTime,
 * then repeats: wait downTime, rise, wait upTime, lower. The movement is applied as velocity, so
 * physics carries the body instead of its position being set directly.
 */
using UnityEngine;
using System.Collections;

public class Whale : MonoBehaviour, ServerOnly
{
	public float upTime = 4.0f;
	public float downTime = 4.0f;
	public float transitionTime = 1.0f;
	public float upYOffset = 14.0f;
	public float startWaitTime;

	WaitForSeconds downWait;
	WaitForSeconds upWait;
	float startY;
	Rigidbody2D rigidbody2D;
	
	void Start()
	{
		startY = transform.localPosition.y;
		rigidbody2D = GetComponent<Rigidbody2D>();
	}
	
	void OnLoadedLevelEverywhere()
	{
		StartCoroutine(Go());
	}
	
	IEnumerator Go()
	{
		downWait = new WaitForSeconds(downTime);
		upWait = new WaitForSeconds(upTime);

		yield return new WaitForSeconds(startWaitTime);

		while (true)
		{
			yield return downWait;
			
			// Yielding the nested coroutine waits until the transition finishes.
			yield return StartCoroutine(Move(0, upYOffset));
			
			yield return upWait;
			
			yield return StartCoroutine(Move(upYOffset, 0));
		}
	}
	
	IEnumerator Move(float from, float to)
	{
		float time = 0;
		
		while (time < transitionTime)
		{
			// SmoothStep eases each transition in and out over transitionTime.
			SetYOffset(Mathf.SmoothStep(from, to, time / transitionTime));
			yield return null;
			time += Time.deltaTime;
		}
		
		// Zeroing the velocity stops any drift after the last step.
		rigidbody2D.velocity = Vector2.zero;
	}
	
	void SetYOffset(float yOffset)
	{
		var oldPos = rigidbody2D.position;
		var newPos = new Vector2(oldPos.x, startY + yOffset);
		// The velocity is set so that the body reaches the target height in one frame. A 0.1
		// change with a deltaTime of 0.02 gives 5. The 0.001 floor avoids dividing by zero.
		rigidbody2D.velocity = (newPos - oldPos) / Mathf.Max(Time.deltaTime, 0.001f);
	}
}
