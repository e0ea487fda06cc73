/*
 * Each frame, copies the source object's own active flag onto the destination.
 */
using UnityEngine;

public class FollowActivation : MonoBehaviour
{
	public GameObject source;
	public GameObject destination;

	private void Update()
	{
		destination.SetActive(source.activeSelf);
	}
}
