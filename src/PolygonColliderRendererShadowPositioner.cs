/*
 * Each LateUpdate, after the source has moved, places this object at the source position shifted
 * by the light-based shadow offset and 0.03 further along z. It also copies the source's rotation
 * and takes the source's world scale with x and y multiplied by the shadow scale.
 */
using UnityEngine;

public class PolygonColliderRendererShadowPositioner : MonoBehaviour
{
    public Transform source;
    public float shadowPlaneZ;

    private Transform sceneLight;

    private void Start()
    {
        this.sceneLight = SpriteShadowPositioner.GetSceneLight();
    }

    private void LateUpdate()
    {
        Vector2 shadowOffset;
        float shadowScale;
        SpriteShadowPositioner.GetShadowOffsetAndScale(this.sceneLight, this.source, this.shadowPlaneZ, out shadowOffset, out shadowScale);

        Vector3 position = this.source.position;
        position.x += shadowOffset.x;
        position.y += shadowOffset.y;
        position.z += 0.03f;

        Transform shadowTransform = this.transform;
        shadowTransform.localPosition = position;
        shadowTransform.localRotation = this.source.rotation;
        shadowTransform.localScale = Vector3.Scale(this.source.lossyScale, new Vector3(shadowScale, shadowScale, 1));
    }
}
