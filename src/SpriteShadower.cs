using UnityEngine;

/// <summary>
/// Casts a shadow of the sprite on this object onto the plane at shadowPlaneZ, away from the scene
/// light, like PolygonColliderRendererShadowPositioner does for shapes.
/// </summary>
public class SpriteShadower : MonoBehaviour
{
    public float shadowPlaneZ;

    private Transform sceneLight;
    private tk2dBaseSprite sprite;
    private tk2dSprite shadow;

    private void Start()
    {
        this.sceneLight = SpriteShadowPositioner.GetSceneLight();
        this.sprite = this.GetComponent<tk2dBaseSprite>();
        GameObject shadowObject = new GameObject("Sprite Shadow");
        shadowObject.transform.parent = this.transform;
        this.shadow = tk2dSprite.AddComponent(shadowObject, this.sprite.Collection, this.sprite.spriteId);
    }

    private void LateUpdate()
    {
        SpriteShadowPositioner.PlaceShadow(this.sceneLight, this.transform, this.shadowPlaneZ, this.shadow.transform);

        this.shadow.scale = this.sprite.scale;
        // Black, with the sprite's alpha, as DotsRenderer's shadows.
        this.shadow.color = new Color(0, 0, 0, this.sprite.color.a);
    }
}
