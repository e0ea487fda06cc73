/*
 * Drives one IK goal of the attached Animator toward a target transform with an inspector-set
 * weight during each IK pass.
 */
using UnityEngine;

public class TestIK : MonoBehaviour
{
	public AvatarIKGoal part;
	public Transform goal;
	public float weight;

	Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();
	}

	void OnAnimatorIK(int layerIndex)
	{
		animator.SetIKPosition(part, goal.position);
		// A weight of 0 leaves the animated pose unchanged, and 1 places the limb fully on the
		// goal.
		animator.SetIKPositionWeight(part, weight);
	}
}
