/*
 * On Start, looks up spriteName through SpriteFinder and does nothing if it is not found.
 * Otherwise it adds a tk2dSprite with the configured color and scale, plus a SpriteShadower at
 * shadowPlaneZ.
 */
using UnityEngine;

public class CurrentCollectionSprite : MonoBehaviour {
	public string spriteName;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public float shadowPlaneZ;

	void Start() {
		var finder = new SpriteFinder (spriteName);
		if (finder.Update() == null)
			return;
		var go = gameObject;
		var sprite = tk2dSprite.AddComponent (go, finder.Collection, finder.ID);
		sprite.color = color;
		sprite.scale = scale;
		go.AddComponent <SpriteShadower>().shadowPlaneZ = shadowPlaneZ;
	}
}
