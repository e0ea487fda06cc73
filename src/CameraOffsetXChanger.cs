/*
 * Moves the main camera's parent along x toward the offsetX of the rightmost changer a player has
 * passed, or back to its starting x, smoothing with one shared static velocity.
 */
using UnityEngine;

public class CameraOffsetXChanger : Changer<CameraOffsetXChanger>
{
	public float offsetX;

	static Transform cameraOffset;
	static float defaultOffsetX, velocity;

	protected override void StartOnce()
	{
		cameraOffset = Camera.main.transform.parent;
		defaultOffsetX = cameraOffset.localPosition.x;
	}

	protected override void Apply()
	{
		Apply(offsetX);
	}

	protected override void ApplyDefault()
	{
		Apply(defaultOffsetX);
	}

	static void Apply(float offsetX)
	{
		var offset = cameraOffset.localPosition;
		offset.x = Mathf.SmoothDamp(offset.x, offsetX, ref velocity, 0.2f);
		cameraOffset.localPosition = offset;
	}
}
