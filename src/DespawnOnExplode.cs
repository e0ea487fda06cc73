/*
 * On the owning peer only, or always when offline, it despawns this object through NetworkPool one
 * frame after its Explodable raises Exploded.
 */
using System.Collections;
using UnityEngine;

public class DespawnOnExplode : MonoBehaviour {
	void Start () {
		if (!NetworkUtility.Offline) {
			bool mine = transform.root.GetComponent <NetworkView>().isMine;
			if (!mine)
				return;
		}
		var explodable = GetComponent <Explodable>();
		explodable.Exploded += () => StartCoroutine (DespawnNextFrame());
	}

	/// <summary>
	/// The one-frame delay lets other Exploded handlers and the current frame finish before the
	/// object returns to the pool.
	/// </summary>
	IEnumerator DespawnNextFrame () {
		yield return null;
		NetworkPool.Despawn (gameObject);
	}
}
