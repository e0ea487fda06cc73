/*
 * Awake seeds the root object's CharacterColor with this component's body and helmet colors and a
 * random face color.
 */
using UnityEngine;

public class CharacterColorSetter : MonoBehaviour {
    public Color32 bodyColor;
    public Color helmetColor;

    private void Awake() {
        CharacterColor characterColor = transform.root.GetComponent<CharacterColor>();
        characterColor.bodyColor = bodyColor;
        characterColor.helmetColor = helmetColor;
        characterColor.faceColor = CharacterColors.RandomFaceColor();
    }
}
