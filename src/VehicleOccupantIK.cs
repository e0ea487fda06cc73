using UnityEngine;

/// <summary>
/// Added to a seated occupant's model: looks at lookAtPosition and puts the hands on the weapon's
/// grips, as CharacterControl2D does for a character on foot.
/// </summary>
public class VehicleOccupantIK : MonoBehaviour
{
	public Transform leftHand, rightHand;
	public Vector3 lookAtPosition;
	Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
	}

	void OnAnimatorIK(int layerIndex)
	{
		animator.SetLookAtPosition(lookAtPosition);
		animator.SetLookAtWeight(1);
		animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHand.position);
		animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
		animator.SetIKPosition(AvatarIKGoal.RightHand, rightHand.position);
		animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
	}
}
