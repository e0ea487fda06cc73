/*
 * Submits this object's position to CameraPositioner every frame as a point to keep framed.
 */
using UnityEngine;

public class CameraPositionInfluencer : MonoBehaviour
{
	void OnEnable()
	{
		if(transform.root.Find("Enemy") != null)
		{
			return;
		}

		Update();
	}

	public void Update()
	{
		CameraPositioner.AddInfluence(transform.position);
	}
}
