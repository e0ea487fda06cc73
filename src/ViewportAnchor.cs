/*
 * Keeps the object pinned to a viewport point of a camera, at its current depth, both in the
 * editor and during play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ViewportAnchor : MonoBehaviour
{
	public Camera camera;
	/// <summary>
	/// Viewport coordinates run from (0, 0) at the bottom-left to (1, 1) at the top-right.
	/// </summary>
	public Vector2 point;
	
	void Awake()
	{
		if (camera == null)
			camera = Utility.UICamera;
	}
	
	void OnEnable()
	{
		// Calling Update here places the object as soon as it is enabled.
		Update();
	}
	
	void Update()
	{
		var t = transform;
		var cam = camera;
		// The z difference is passed as the viewport depth, so the object keeps its distance along
		// the world z axis.
		var zDiff = t.position.z - cam.transform.position.z;
		
		var viewportPoint = new Vector3(point.x, point.y, zDiff);
		var worldPoint = cam.ViewportToWorldPoint(viewportPoint);

		// The position is assigned only when it differs.
		if (t.position != worldPoint)
			t.position = worldPoint;
	}
}
