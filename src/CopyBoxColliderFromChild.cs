using UnityEngine;

/// <summary>
/// Gives this object a collider matching the child collider.  Disables the child collider.
/// </summary>
public class CopyBoxColliderFromChild : MonoBehaviour {
	void Start() {
		// Looked up before AddComponent, so the new collider is never taken as the source.
		var sourceCollider = GetComponentInChildren<BoxCollider>();
		var c = gameObject.AddComponent<BoxCollider>();
		c.center = sourceCollider.center;
		c.size = sourceCollider.size;
		sourceCollider.enabled = false;
	}
}
