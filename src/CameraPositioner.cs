/*
 * Each LateUpdate frames every point submitted that frame. It bounds the points, pads the box,
 * backs the camera off until the box fits the field of view, and smooths toward the result. The
 * points are held in static lists that are cleared after use, so influencers must resubmit them
 * each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraPositioner : MonoBehaviour
{
	public const float smoothTime = 0.2f;

	public float screenEdgeMargin = 25f;
	public float lowestOnScreenY = -1000f;
	public float minimumOnScreenWidth = 50f, minimumOnScreenHeight;
	public float minimumDistance = 30f, maximumDistance = 1000f;
	public float smoothTimeZ = 0.2f;

	private static List<Vector3> influencers = new List<Vector3>(4), distanceOnlyInfluencers = new List<Vector3>(4);
	private Camera camera;
	private float lastFieldOfView = float.NaN, lastAspect = float.NaN;
	private Vector2 tanHalfFieldOfView;
	private Vector2 velocity;
	private float velocityZ;

	public static void AddInfluence(Vector3 point)
	{
		influencers.Add(point);
	}

	public static void AddDistanceOnlyInfluence(Vector3 point)
	{
		distanceOnlyInfluencers.Add(point);
	}

	void Start()
	{
		camera = GetComponent<Camera>();
	}

	void LateUpdate()
	{
		var thisTransform = transform;

		float fieldOfView = camera.fieldOfView;
		float aspect = camera.aspect;
		// Recomputed only when field of view or aspect changes; the vertical tangent is scaled by
		// aspect to get the horizontal one.
		if(fieldOfView != lastFieldOfView || aspect != lastAspect)
		{
			float tanHalfFovY = Mathf.Tan(Mathf.Deg2Rad * fieldOfView * 0.5f);
			tanHalfFieldOfView = new Vector2(aspect * tanHalfFovY, tanHalfFovY);
			lastFieldOfView = fieldOfView;
			lastAspect = aspect;
		}

		Bounds bounds = new Bounds();
		int influencerCount = influencers.Count;
		if(influencerCount == 0)
		{
			bounds.center = thisTransform.localPosition;
		}
		else
		{
			for(int i = 0; i < influencerCount; i++)
			{
				var influencer = influencers[i];
				// Starting from the first point keeps the default bounds at the origin out of the
				// box.
				if(i == 0)
				{
					bounds.center = influencer;
				}
				else
				{
					bounds.Encapsulate(influencer);
				}
			}

			influencers.Clear();
		}

		var center = bounds.center;
		for(int i = 0, count = distanceOnlyInfluencers.Count; i < count; i++)
		{
			var influencer = distanceOnlyInfluencers[i];
			bounds.Encapsulate(influencer);
			// Adding the point mirrored through the center widens the box symmetrically, so
			// distance-only points affect zoom but not aim.
			bounds.Encapsulate(center - (influencer - center));
		}
		distanceOnlyInfluencers.Clear();

		bounds.size += new Vector3(screenEdgeMargin, screenEdgeMargin);
		var size = bounds.size;

		size.x = Mathf.Max(size.x, minimumOnScreenWidth);
		size.y = Mathf.Max(size.y, minimumOnScreenHeight);
		bounds.size = size;

		var extents = bounds.extents;
		// Example: at a 60 degree vertical field of view, tan 30 is about 0.577, so vertical
		// extents of 20 need a distance near 34.6.
		float distance = Mathf.Max(extents.y / tanHalfFieldOfView.y, extents.x / tanHalfFieldOfView.x);
		distance = Mathf.Clamp(distance, minimumDistance, maximumDistance);
		float screenWorldHeightAtDistance = tanHalfFieldOfView.y * distance;
		// Raises the center so the bottom of the view stays at or above lowestOnScreenY.
		center.y = Mathf.Max(lowestOnScreenY + screenWorldHeightAtDistance, center.y);
		center.z = -distance;

		var oldLocalPosition = thisTransform.localPosition;
		thisTransform.localPosition = Utility.NewVector3(Vector2.SmoothDamp(oldLocalPosition, center, ref velocity, smoothTime),
			Mathf.SmoothDamp(oldLocalPosition.z, center.z, ref velocityZ, smoothTimeZ));
	}
}
