/*
 * Pressing X explodes the Explodable on the same object, and holding Shift while doing so also
 * pauses the editor.
 */
using UnityEngine;

public class TestExplode : MonoBehaviour
{
	Explodable explodable;
	
	void Awake()
	{
		explodable = GetComponent<Explodable>();
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.X))
		{
			// Default position and rotation values and a null last argument are passed.
			explodable.Explode(false, default(Vector3), default(Quaternion), null);
			
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				Debug.Break();
		}
	}
}
