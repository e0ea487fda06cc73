using UnityEngine;

/// <summary>
/// A sprite drawn in one flat colour, like a character's helmet: the colour goes to the sprite on
/// this object each frame, so it may be set before the sprite exists.
/// </summary>
public class FlatSprite : MonoBehaviour
{
    public Color color = Color.white;

    private void LateUpdate()
    {
        var sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null)
            sprite.color = color;
    }
}
