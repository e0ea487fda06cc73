// Stand-in for 2D Toolkit's sprite definition: a named sprite's uvs, material and untrimmed size, as the host adds them.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	// Corners bottom-left, bottom-right, top-left, top-right.
	public Vector2[] uvs;
	public Material material;
	public Material materialInst;
	public Vector3 untrimmedSize;
}
