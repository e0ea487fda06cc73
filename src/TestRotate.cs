/*
 * Spins the object at a constant Euler-angle rate per second, starting from its initial local
 * angles.
 */
using UnityEngine;

public class TestRotate : MonoBehaviour
{
	public Vector3 angleIncrementPerSecond;
	
	/// <summary>
	/// Angles are accumulated here instead of read back from the transform, so values past 360 keep
	/// growing smoothly.
	/// </summary>
	Vector3 angles;
	
	void Start()
	{
		angles = transform.localEulerAngles;
	}
	
	void Update()
	{
		angles += angleIncrementPerSecond * Time.deltaTime;
		transform.localRotation = Quaternion.Euler(angles);
	}
}
