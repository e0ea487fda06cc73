/*
 * On trigger entry, gives float.MaxValue damage to the Health on the entering collider's attached
 * rigidbody. Colliders without a rigidbody or Health are ignored. If this hit exhausts the target
 * and it is a ControlSlot with a controller, that controller's score records a self frag.
 */
using UnityEngine;

public class DamageOtherOnTriggerEnter : MonoBehaviour, ServerOnly {
	void OnTriggerEnter2D (Collider2D other) {
		var otherRigidbody = other.attachedRigidbody;
		if (otherRigidbody == null)
			return;
		var health = otherRigidbody.GetComponent <Health>();
		if (health == null)
			return;
		bool wasExhausted = health.IsExhausted;
		health.Damage (float.MaxValue);
		if (health.IsExhausted && !wasExhausted) {
			var controlSlot = health.GetComponent <ControlSlot>();
			if (controlSlot != null) {
				var victim = controlSlot.Controller;
				if (victim != null) {
					victim.GetComponent <PlayerScore>().SelfFragged();
				}
			}
		}
	}
}
