/*
 * On SetUp, passes the sibling DamageOtherOnCollision's damage by reference to Modify so the
 * difficulty can scale it.
 */
using UnityEngine;

public class DamageOtherOnCollisionDifficultyModifier : DifficultyModifier {
	protected override void SetUp () {
		var damager = GetComponent <DamageOtherOnCollision>();
		Modify (ref damager.damage);
	}
}
