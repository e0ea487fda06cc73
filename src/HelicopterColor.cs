/*
 * Tints the helicopter fuselage with the controlling player's body color, uses white when it is
 * uncontrolled, and briefly swaps to a hit variant when it is damaged. A hit flag selects between
 * two colors that are computed together whenever the standard color changes. Each change ends by
 * reapplying the current color to the sprite. Control changes are also passed to the gunner color
 * when the pilot is also a gunner.
 */
using System.Collections;
using UnityEngine;

public class HelicopterColor : MonoBehaviour {
    public tk2dSprite fuselage;
    public HelicopterGunnerColor singlePlayerGunnerColor;

    private static readonly Color uncontrolledStandardFuselageColor = Color.white;
    private Color standardFuselageColor, hitFuselageColor;
    private Health health;
    /// <summary>
    /// True only during a damage flash; selects the hit color over the standard one.
    /// </summary>
    private bool hit = false;

    private void Start() {
        SetStandardFuselageColor(uncontrolledStandardFuselageColor);
        SetCurrentFuselageColor();
        health = GetComponent<Health>();
        health.Damaged += amount => StartCoroutine(Damaged());
    }

    private IEnumerator Damaged() {
        // An exhausted helicopter keeps its color and does not flash.
        if (health.IsExhausted) yield break;
        hit = true;
        SetCurrentFuselageColor();
        yield return FlashCharacterOnDamage.flashTime;
        hit = false;
        SetCurrentFuselageColor();
    }

    private void OnRespawned() {
        hit = false;
        SetStandardFuselageColor(uncontrolledStandardFuselageColor);
        SetCurrentFuselageColor();
    }

    private void SetController(GameObject player) {
        SetStandardFuselageColor(player.GetComponent<Player>().Colors.Body.Value);
        SetCurrentFuselageColor();
        if (HelicopterControl.IsPilotAlsoAGunner())
            singlePlayerGunnerColor.SetController(player);
    }

    private void ClearController() {
        // When health is exhausted, the fuselage keeps its current color instead of reverting to
        // white.
        if (!health.IsExhausted) {
            SetStandardFuselageColor(uncontrolledStandardFuselageColor);
            SetCurrentFuselageColor();
        }

        if (HelicopterControl.IsPilotAlsoAGunner()) {
            singlePlayerGunnerColor.ClearController();
        }
    }

    private void SetStandardFuselageColor(Color c) {
        standardFuselageColor = c;
        hitFuselageColor = FlashCharacterOnDamage.GetHitVersion(c);
    }

    private void SetCurrentFuselageColor() {
        fuselage.color = hit ? hitFuselageColor : standardFuselageColor;
    }
}
