/*
 * Draws an outline of every 2D collider on this object in the Scene view each time gizmos are
 * drawn, not only when it is selected. The gizmo matrix is set to the object's local-to-world
 * transform, so the collider offsets, sizes and points are used directly in local space. Circles,
 * boxes, polygons and edge chains are each handled in turn. All of them share one green colour.
 */
using UnityEngine;

public class Collider2DPermanentGizmos : MonoBehaviour
{
	void OnDrawGizmos()
	{
		Gizmos.color = new Color32(0x6F, 0xB5, 0x6B, 0xFF);
		
		Gizmos.matrix = transform.localToWorldMatrix;
		
		var circleColliders = GetComponents<CircleCollider2D>();
		foreach (var collider in circleColliders)
		{
			Vector2 offset = collider.offset;
			float radius = collider.radius;
			
			// The number of segments grows with the radius. A radius of 0.5 gives 64 segments,
			// each spanning 2π/64 radians.
			int divisions = (int)(radius * 128);
			float radiansPerDivision = Mathf.PI * 2 / divisions;
			
			// Starting at the offset means the first line runs from the centre out to the top of
			// the circle, because i = 0 gives sin 0 = 0 and cos 0 = 1, which is the point (0,
			// radius) from the centre.
			Vector2 lastPoint = offset;
			for (int i = 0; i <= divisions; i++)
			{
				Vector2 newPoint = offset + new Vector2(Mathf.Sin(i * radiansPerDivision), Mathf.Cos(i * radiansPerDivision)) * radius;
				Gizmos.DrawLine(lastPoint, newPoint);
				lastPoint = newPoint;
			}
		}
		
		var boxColliders = GetComponents<BoxCollider2D>();
		foreach (var collider in boxColliders)
		{
			// The Bounds is centred on the collider offset with the collider size, so min and max
			// are its opposite corners in local space.
			var bounds = new Bounds(collider.offset, collider.size);
			var min = bounds.min;
			var max = bounds.max;
			Gizmos.DrawLine(new Vector2(min.x, min.y), new Vector2(max.x, min.y));
			Gizmos.DrawLine(new Vector2(max.x, min.y), new Vector2(max.x, max.y));
			Gizmos.DrawLine(new Vector2(max.x, max.y), new Vector2(min.x, max.y));
			Gizmos.DrawLine(new Vector2(min.x, max.y), new Vector2(min.x, min.y));
		}
		
		var polygonColliders = GetComponents<PolygonCollider2D>();
		foreach (var collider in polygonColliders)
		{
			for (int path = 0, pathCount = collider.pathCount; path < pathCount; path++)
			{
				var points = collider.GetPath(path);
				for (int point = 0, pointCount = points.Length; point < pointCount; point++)
				{
					// The last point wraps back to index 0, so each path is drawn as a closed
					// loop.
					int nextPoint = (point == pointCount - 1) ? 0 : point + 1;
					Gizmos.DrawLine(points[point], points[nextPoint]);
				}
			}
		}
		
		var edgeColliders = GetComponents<EdgeCollider2D>();
		foreach (var collider in edgeColliders)
		{
			var points = collider.points;
			
			int pointCount = points.Length;
			if (pointCount < 2)
				return;
			
			// Edge points are joined in order without closing the chain, unlike polygon paths.
			var lastPoint = points[0];
			
			for (int i = 1; i < pointCount; i++)
			{
				var newPoint = points[i];
				Gizmos.DrawLine(lastPoint, newPoint);
				lastPoint = newPoint;
			}
		}
	}
}
