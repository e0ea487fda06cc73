// Stand-in for 2D Toolkit's sprite base: draws nothing; holds the collection, sprite id, colour and scale.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] protected tk2dSpriteCollectionData collection;
	[SerializeField] protected int _spriteId;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }
	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	public tk2dSpriteDefinition CurrentSprite { get { return collection != null ? collection.spriteDefinitions[_spriteId] : null; } }

	// Local bounds of the whole sprite, centred on its origin and scaled.
	public Bounds GetUntrimmedBounds()
	{
		tk2dSpriteDefinition sprite = CurrentSprite;
		return new Bounds(Vector3.zero, sprite != null ? Vector3.Scale(sprite.untrimmedSize, _scale) : Vector3.zero);
	}
}
