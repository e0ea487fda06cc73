/*
 * Each frame, matches the target's world x while keeping this object's own y and z.
 */
using UnityEngine;

public class FollowX : MonoBehaviour
{
	public Transform target;

	private void Update()
	{
		var t = transform;
		var p = t.position;
		p.x = target.position.x;
		t.position = p;
	}
}
