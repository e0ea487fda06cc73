using System.Linq;

/// <summary>
/// Decides which of a character's weapons it keeps: in the starter edition players keep only the
/// starter weapons, while enemies keep all of theirs.
/// </summary>
public static class AllowedWeapons
{
    private static readonly string[] starterWeapons = { "Machine Gun", "Rocket Launcher" };

    public static bool IsWeaponAllowed(string weaponName, bool isAI)
    {
        return isAI || !Utility.StarterEditionRestrictionsInEffect || starterWeapons.Contains(weaponName);
    }
}
