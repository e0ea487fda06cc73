using System.Globalization;
using UnityEngine;

/// <summary>
/// A base class for modifying something based on the difficulty level.
/// </summary>
public abstract class DifficultyModifier : MonoBehaviour
{
    /// <summary>
    /// Parsed as a number, optionally prefixed with "x" for a multiplier and suffixed with "%" for
    /// a relative change, such as "x1.5" or "20%".
    /// </summary>
    public string amount;

    public bool affectedByPlayerCount = true;

    private float modificationAmount;
    private bool relative;
    private bool multiple;

    protected abstract void SetUp();

    /// <summary>
    /// Called at the first available opportunity to modify things, only if difficulty is relevant.
    /// </summary>
    protected virtual void Awake()
    {
        // Outside campaign mode nothing is parsed and SetUp never runs.
        if (LevelLoader.Mode != GameMode.Campaign)
            return;

        string amountString = amount;

        relative = amountString.EndsWith("%");
        if (relative)
            amountString = amountString.Substring(0, amountString.Length - 1);

        // The "%" suffix is stripped before the "x" prefix is checked, so "x50%" sets both flags.
        multiple = amountString.StartsWith("x");
        if (multiple)
            amountString = amountString.Substring(1, amountString.Length - 1);

        modificationAmount = float.Parse(
            amountString,
            CultureInfo.InvariantCulture
        );

        // For example, "20%" becomes 0.2.
        if (relative)
            modificationAmount /= 100f;

        SetUp();
    }

    protected float Modify(float original)
    {
        // For example, three players at difficulty 1 give a factor of 2 + 1 = 3.
        int difficultyFactor = 0;
        if (affectedByPlayerCount)
            difficultyFactor += LevelLoader.PlayerCount - 1;
        difficultyFactor += LevelLoader.Difficulty;

        // A multiplier takes precedence over a relative value: "x2" with a factor of 3 gives
        // original * 8, while "10%" with a factor of 3 gives original * 1.3.
        if (multiple)
            return original * Mathf.Pow(modificationAmount, difficultyFactor);
        else if (relative)
            return original + original * modificationAmount * difficultyFactor;
        else
            return original + modificationAmount * difficultyFactor;
    }

    protected void Modify(ref float value)
    {
        value = Modify(value);
    }
}
