using UnityEngine;

/// <summary>
/// Where shadows fall: the scene light is a point light, so a shadow on the plane at shadowPlaneZ
/// is moved away from the light and grows with its distance behind the object.
/// </summary>
public static class SpriteShadowPositioner
{
    public const string SceneLightName = "Scene Light";

    /// <summary>
    /// The "Scene Light" object's transform, or null when the scene has none.
    /// </summary>
    public static Transform GetSceneLight()
    {
        var light = GameObject.Find(SceneLightName);
        return light == null ? null : light.transform;
    }

    /// <summary>
    /// Projects the transform's position from the light onto the shadow plane: offset is the
    /// shadow's position relative to the transform, scale its size relative to the object's.
    /// Without a light the shadow lies right behind the object.
    /// </summary>
    public static void GetShadowOffsetAndScale(Transform sceneLight, Transform transform, float shadowPlaneZ, out Vector2 offset, out float scale)
    {
        if (sceneLight == null)
        {
            offset = Vector2.zero;
            scale = 1;
            return;
        }

        Vector3 light = sceneLight.position;
        Vector3 position = transform.position;
        // The ray from the light through the object reaches the plane at this multiple of the
        // light-to-object vector.
        scale = (shadowPlaneZ - light.z) / (position.z - light.z);
        offset = (Vector2)(position - light) * (scale - 1);
    }

    /// <summary>
    /// Places the shadow object of the transform where the projection puts it, slightly behind
    /// in z so that it draws underneath, at the projection's scale.
    /// </summary>
    public static void PlaceShadow(Transform sceneLight, Transform transform, float shadowPlaneZ, Transform shadow)
    {
        Vector2 shadowOffset;
        float shadowScale;
        GetShadowOffsetAndScale(sceneLight, transform, shadowPlaneZ, out shadowOffset, out shadowScale);

        Vector3 position = transform.position;
        position.x += shadowOffset.x;
        position.y += shadowOffset.y;
        position.z += 0.03f;

        shadow.position = position;
        shadow.localScale = new Vector3(shadowScale, shadowScale, 1);
    }
}
