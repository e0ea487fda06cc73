/*
 * Used by the owner only; it deactivates an object once it leaves the screen. Nothing is checked
 * until OnLoadedLevelEverywhere arrives and then ten frames pass. After that, every Update tests
 * whether the position plus radius is on screen, and if not, it hands toDeactivate to
 * OffScreenReactivator. toDeactivate defaults to this object's root.
 */
using UnityEngine;

public class DeactivateOffScreen : MonoBehaviour, OwnerOnly {
	public GameObject toDeactivate;
	public float radius = 10f;
	/// <summary>
	/// -1 means idle. The level-load message sets it to 10, ten Updates count it down to 0, and the
	/// eleventh Update starts checking.
	/// </summary>
	private int framesUntilReady = -1;

	void Awake () {
		if (toDeactivate == null)
			toDeactivate = transform.root.gameObject;
	}

	void OnLoadedLevelEverywhere () {
		framesUntilReady = 10;
	}

	void Update () {
		if (framesUntilReady == 0) {
			var position = transform.position;
			if (!OffScreenReactivator.IsOnScreen ((Vector2)position, radius))
				OffScreenReactivator.Deactivate (toDeactivate, radius, position);
		} else if (framesUntilReady > 0) {
			--framesUntilReady;
		}
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere (transform.position, radius);
	}
}
