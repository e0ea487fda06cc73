/*
 * Applies a fixed amount of damage to the Health of objects this body collides with in 2D. It
 * damages each hit object at most once per physics step. When a responsible player is set, the
 * damage actually removed is added to that player's score, and a frag is recorded when the hit
 * exhausts a slot that has a controller. The responsible player is set either directly or by an
 * RPC from the player's owner, and it also sets the team of this projectile.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageOtherOnCollision : MonoBehaviour {
	public float damage = 10f;
	private HashSet<GameObject> damagedAlreadyThisFrame = new HashSet<GameObject>();
	private float damagedAlreadyThisFrameTime = 0f;
	private PlayerScore responsiblePlayer;

	void OnCollisionEnter2D (Collision2D collision) {
		// Time.fixedTime is the same for every collision in one physics step, so the set is
		// cleared only when the step changes. An object touched through several contacts in one
		// step is therefore damaged once.
		float now = Time.fixedTime;
		if (damagedAlreadyThisFrameTime != now) {
			damagedAlreadyThisFrame.Clear();
			damagedAlreadyThisFrameTime = now;
		}
		if (collision.collider == null)
			return;
		var hitObject = collision.gameObject;
		if (!damagedAlreadyThisFrame.Add (hitObject))
			return;
		var health = hitObject.GetComponent <Health>();
		if (health == null)
			return;
		// Remaining is read before the damage so the credit is the real drop: if it goes from 4 to
		// 0 under 10 damage, 4 is credited.
		float remainingHealth = health.Remaining;
		// A frag is awarded only by the hit that moves the target from not exhausted to exhausted.
		bool wasExhausted = health.IsExhausted;
		health.Damage (damage);
		if (responsiblePlayer != null && hitObject.GetComponent <DamagingDoesNotAwardScore>() == null) {
			responsiblePlayer.DamageDealt += remainingHealth - health.Remaining;
			if (health.IsExhausted && !wasExhausted) {
				var controlSlot = hitObject.GetComponent <ControlSlot>();
				if (controlSlot != null) {
					var victim = controlSlot.Controller;
					if (victim != null) {
						responsiblePlayer.Fragged (victim.GetComponent <Player>().PlayerIndex);
					}
				}
			}
		}
	}

	[RPC]
	void SetResponsiblePlayer (NetworkViewID playerViewID, NetworkMessageInfo info) {
		var playerController = NetworkView.Find (playerViewID);
		if (playerController == null)
			return;
		// Rejects the RPC unless its sender owns the player's network view.
		if (!NetworkUtility.IsFromOwner (info, playerController))
			return;
		SetResponsiblePlayer (playerController.gameObject);
	}

	public void SetResponsiblePlayer (GameObject player) {
		responsiblePlayer = player.GetComponent<PlayerScore>();
		int teamIndex = player.GetComponent<Player>().TeamIndex;
		var projectile = GetComponent <Projectile>();
		if (projectile)
			projectile.SetTeam (teamIndex);
		else
			Projectile.SetTeam (gameObject, teamIndex, false);
	}

	public GameObject GetResponsiblePlayer () {
		return responsiblePlayer.gameObject;
	}
}
