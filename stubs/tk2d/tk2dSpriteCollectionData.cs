// Stand-in for 2D Toolkit's sprite collection: the sprite definitions the host adds; a sprite's id is its index.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int AddSprite(string name, Vector2[] uvs, Material material, Vector3 untrimmedSize)
	{
		Array.Resize(ref spriteDefinitions, spriteDefinitions.Length + 1);
		spriteDefinitions[spriteDefinitions.Length - 1] = new tk2dSpriteDefinition { name = name, uvs = uvs, material = material, materialInst = material, untrimmedSize = untrimmedSize };
		return spriteDefinitions.Length - 1;
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		int id = Array.FindIndex(spriteDefinitions, (definition) => definition.name == name);
		return id != -1 ? id : defaultValue;
	}
}
