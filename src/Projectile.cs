using UnityEngine;

/// <summary>
/// Flies along its right axis at speed from the moment it is spawned; a propelled one keeps that
/// speed against gravity. It explodes on hitting anything without DontExplodeOnCollisionWithMe.
/// </summary>
public class Projectile : MonoBehaviour {
	public float speed = 20f;
	public bool propelled;
	private Rigidbody2D body;

	void Awake () {
		body = GetComponent <Rigidbody2D>();
	}

	void OnSpawned () {
		body.velocity = transform.right * speed;
	}

	void FixedUpdate () {
		if (propelled)
			body.velocity = transform.right * speed;
	}

	void OnCollisionEnter2D (Collision2D collision) {
		if (collision.gameObject.GetComponent <DontExplodeOnCollisionWithMe>() != null)
			return;
		var explodable = GetComponent <Explodable>();
		if (explodable != null)
			explodable.Explode (false, default(Vector3), default(Quaternion), null);
	}

	public void SetTeam (int teamIndex) {
		SetTeam (gameObject, teamIndex, true);
	}

	/// <summary>
	/// Puts the object, and its children if asked, on the team's layer, so it passes through its own team.
	/// </summary>
	public static void SetTeam (GameObject go, int teamIndex, bool includeChildren) {
		int layer = Utility.Layers.Team (teamIndex);
		if (includeChildren)
			Utility.SetLayerIncludingAllChildren (go, layer);
		else
			go.layer = layer;
	}
}
