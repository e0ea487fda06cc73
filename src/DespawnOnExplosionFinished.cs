/*
 * On the owning peer only, or always when offline, it despawns this object through NetworkPool as
 * soon as its Explodable finishes exploding.
 */
using UnityEngine;
public class DespawnOnExplosionFinished : MonoBehaviour {
	void Start () {
		if (!NetworkUtility.Offline) {
			bool mine = transform.root.GetComponent <NetworkView>().isMine;
			if (!mine)
				return;
		}
		var explodable = GetComponent <Explodable>();
		explodable.ExplosionFinished += () => NetworkPool.Despawn (gameObject);
	}
}
