using UnityEngine;

/// <summary>
/// The weapon part of a player's info panel: the name of the character's current weapon, empty while
/// the player controls something else.
/// </summary>
public class WeaponIndicatorUI : MonoBehaviour
{
    public tk2dTextMesh label;

    private CharacterControl2D character;

    /// <summary>
    /// The character may be null, when the player controls a vehicle.
    /// </summary>
    public void SetUp(CharacterControl2D character)
    {
        if (this.character != null)
            this.character.WeaponChanged -= WeaponChanged;
        this.character = character;

        string weapon = null;
        if (character != null)
        {
            character.WeaponChanged += WeaponChanged;
            // The first weapon is set in the character's Start, which may not have run yet.
            if (character.WeaponPivot != null)
                weapon = character.WeaponPivot.name;
        }
        WeaponChanged(weapon);
    }

    private void WeaponChanged(string newWeapon)
    {
        label.text = newWeapon ?? string.Empty;
    }

    private void OnDestroy()
    {
        if (character != null)
            character.WeaponChanged -= WeaponChanged;
    }
}
