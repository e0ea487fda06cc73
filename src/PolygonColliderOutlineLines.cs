/*
 * Copies the paths of the attached PolygonCollider2D once at start. Each frame it then sends every
 * polygon's closed edge loop as shadowed lines to a renderer obtained from LinesRendererManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class PolygonColliderOutlineLines : MonoBehaviour {
	public float shadowPlaneZ = 0;

	private LinesRenderer linesRenderer;

	public Color32 color = Color.white;
	public float lineThickness = 0.1f;
	
	private List<Vector2[]> polygons = new List<Vector2[]>();
	
	void Start() {
		PolygonCollider2D pc = GetComponent<PolygonCollider2D>();
		int pathCount = pc.pathCount;
		for (int i = 0; i < pathCount; i++) {
			polygons.Add(pc.GetPath(i));
		}

		linesRenderer = GetComponent<LinesRendererManager>().GetRenderer(0f);
	}
	
	void Update() {
		int pCount = polygons.Count;
		for (int p = 0; p < pCount; p++) {
			Vector2[] poly = polygons[p];
			int pathLength = poly.Length;
			for (int i = 0; i < pathLength; i++) {
				// The last vertex wraps back to index 0, so a three-point path gives three edges.
				int nextPoint = i == pathLength - 1 ? 0 : i + 1;
				
				linesRenderer.AddLineWithShadow(poly[i], poly[nextPoint], lineThickness, color, shadowPlaneZ);
			}
		}
	}
}
