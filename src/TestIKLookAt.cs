/*
 * Makes the attached Animator look at a target transform at full weight during each IK pass.
 */
using UnityEngine;

public class TestIKLookAt : MonoBehaviour
{
	public Transform lookAt;

	Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();
	}

	void OnAnimatorIK(int layerIndex)
	{
		animator.SetLookAtPosition(lookAt.position);
		animator.SetLookAtWeight(1);
	}
}
