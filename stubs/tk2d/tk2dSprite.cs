// Stand-in for 2D Toolkit's sprite: a tk2dBaseSprite that can be added showing one sprite of a collection.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
	public static tk2dSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId)
	{
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.collection = spriteCollection;
		sprite._spriteId = spriteId;
		return sprite;
	}
}
