/*
 * Waits until the UI camera is available, then disables it and removes this object.
 */
using UnityEngine;

public class TestDisableUICamera : MonoBehaviour
{
	void Update()
	{
		var camera = Utility.UICamera;
		if (camera == null)
			return;
		
		camera.enabled = false;
		Destroy(gameObject);
	}
}
