/*
 * Logs the frame number and the other object's name when a 2D collision begins.
 */
using UnityEngine;

public class LogCollisionEnter2D : MonoBehaviour
{
	void OnCollisionEnter2D(Collision2D collision)
	{
		Debug.Log(Time.frameCount + " collided with " + collision.gameObject.name);
	}
}
