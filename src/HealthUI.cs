using System.Globalization;
using UnityEngine;

/// <summary>
/// The health part of a player's info panel: a bar for what the player controls, its lives in
/// co-op, and a swatch of the player's body colour.
/// </summary>
public class HealthUI : MonoBehaviour
{
    public Transform bar;
    public tk2dTextMesh livesLabel;
    public tk2dSprite colorSwatch;

    private Lives lives;
    private Health health;

    /// <summary>
    /// Called whenever the player takes control of something; lives and health may be null.
    /// </summary>
    public void SetUp(Lives lives, Health health, Color color)
    {
        this.lives = lives;
        this.health = health;
        colorSwatch.color = color;
        livesLabel.gameObject.SetActive(lives != null);
        Update();
    }

    private void Update()
    {
        // A destroyed health counts as none: the bar is empty.
        float fraction = health == null ? 0 : Mathf.Clamp01(health.Remaining / health.startingHealth);
        Vector3 scale = bar.localScale;
        if (scale.x != fraction)
        {
            scale.x = fraction;
            bar.localScale = scale;
        }

        if (lives != null)
        {
            string text = lives.Remaining.ToString(CultureInfo.InvariantCulture);
            if (livesLabel.text != text)
                livesLabel.text = text;
        }
    }
}
