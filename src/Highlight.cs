using UnityEngine;

/// <summary>
/// Marks the centre of a control slot's reach and is scaled to show it: a unit-diameter highlight grows
/// to the slot's control radius.
/// </summary>
public class Highlight : MonoBehaviour {
	public void SetControlRadius (float radius) {
		transform.localScale = new Vector3 (2 * radius, 2 * radius, 1);
	}
}
