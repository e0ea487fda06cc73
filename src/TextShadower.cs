using UnityEngine;

/// <summary>
/// Casts a shadow of the text mesh on this object onto the plane at shadowPlaneZ, away from the scene
/// light, like SpriteShadower does for sprites.
/// </summary>
public class TextShadower : MonoBehaviour
{
    public float shadowPlaneZ;

    private Transform sceneLight;
    private tk2dTextMesh textMesh;
    /// <summary>
    /// Serialized, so a copy of a shadowed object (a lobby button made from its prototype) keeps
    /// using the copy of the shadow instead of adding another.
    /// </summary>
    [SerializeField]
    private tk2dTextMesh shadow;

    private void Start()
    {
        this.sceneLight = SpriteShadowPositioner.GetSceneLight();
        this.textMesh = this.GetComponent<tk2dTextMesh>();
        if (this.shadow == null)
        {
            GameObject shadowObject = new GameObject("Text Shadow");
            shadowObject.transform.parent = this.transform;
            this.shadow = shadowObject.AddComponent<tk2dTextMesh>();
        }
    }

    private void LateUpdate()
    {
        SpriteShadowPositioner.PlaceShadow(this.sceneLight, this.transform, this.shadowPlaneZ, this.shadow.transform);

        if (this.shadow.text != this.textMesh.text)
            this.shadow.text = this.textMesh.text;
        this.shadow.scale = this.textMesh.scale;
        // Black, with the text's alpha, as SpriteShadower's shadows.
        this.shadow.color = new Color(0, 0, 0, this.textMesh.color.a);
    }
}
