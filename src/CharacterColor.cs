/*
 * Applies the body, face and helmet colors to every body LinesToChildren, the face and the helmet
 * sprite, and Update reapplies them whenever a public color differs from the copy saved at the
 * last apply.
 */
using UnityEngine;

public class CharacterColor : MonoBehaviour {
    public Color32 bodyColor;
    public Color32 faceColor;
    public Color helmetColor;

    public LinesToChildren[] body;
    public LinesToChildren face;
    public FlatSprite helmet;

    private Color32 lastBodyColor;
    private Color32 lastFaceColor;
    private Color lastHelmetColor;

    private void Start() {
        lastBodyColor = bodyColor;
        lastFaceColor = faceColor;
        lastHelmetColor = helmetColor;
        foreach (LinesToChildren ltc in body)
            ltc.color = bodyColor;
        face.color = faceColor;
        helmet.color = helmetColor;
    }

    /// <summary>
    /// Each Value throws if that color is unset; calling Update applies the new colors at once
    /// instead of waiting a frame.
    /// </summary>
    public void SetColors(CharacterColors colors) {
        bodyColor = colors.Body.Value;
        helmetColor = colors.Helmet.Value;
        faceColor = colors.Face.Value;
        Update();
    }

    private void Update() {
        if (Equals(bodyColor, lastBodyColor) && Equals(faceColor, lastFaceColor) && helmetColor == lastHelmetColor)
            return;
        Start();
    }

    private bool Equals(Color32 color1, Color32 color2) {
        return color1.r == color2.r && color1.g == color2.g && color1.b == color2.b && color1.a == color2.a;
    }
}
