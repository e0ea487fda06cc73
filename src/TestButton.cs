/*
 * Logs the frame and the object name when a mouse click is both pressed and released on this
 * object's collider.
 */
using UnityEngine;

public class TestButton : MonoBehaviour
{
	void OnMouseUpAsButton()
	{
		Debug.Log(Time.frameCount + " " + gameObject.name + " OnMouseUpAsButton");
	}
}
