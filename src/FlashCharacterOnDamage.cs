using System.Collections;
using UnityEngine;

/// <summary>
/// Flashes the character's body in its hit colour for flashTime whenever its Health is damaged.
/// </summary>
public class FlashCharacterOnDamage : MonoBehaviour {
    public static readonly WaitForSeconds flashTime = new WaitForSeconds(0.1f);

    private CharacterColor characterColor;
    private Color standardBodyColor, hitBodyColor;
    private Health health;

    /// <summary>
    /// Public so that Player can call it again after re-colouring the character, to take up the new
    /// body colour.
    /// </summary>
    public void Start() {
        characterColor = GetComponent<CharacterColor>();
        standardBodyColor = characterColor.bodyColor;
        hitBodyColor = GetHitVersion(standardBodyColor);
        if (health == null) {
            health = GetComponentInParent<Health>();
            health.Damaged += amount => StartCoroutine(Damaged());
        }
    }

    private IEnumerator Damaged() {
        // An exhausted character does not flash.
        if (health.IsExhausted) yield break;
        characterColor.bodyColor = hitBodyColor;
        yield return flashTime;
        characterColor.bodyColor = standardBodyColor;
    }

    /// <summary>
    /// Halfway from the colour to white.
    /// </summary>
    public static Color GetHitVersion(Color c) {
        return Color.Lerp(c, Color.white, 0.5f);
    }
}
