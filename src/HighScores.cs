using System.Collections.Generic;
using System.IO;

/// <summary>
/// The best time of each campaign level, recorded when the level completes and saved through
/// DataManager.
/// </summary>
public static class HighScores
{
    const int SCORE_DATA_VERSION = 1;

    static Dictionary<string, float> bestTimes = new Dictionary<string, float>();

    public static void Record(string level, float time)
    {
        float bestTime;
        // Scores are saved only when the time beats the level's best.
        if (bestTimes.TryGetValue(level, out bestTime) && bestTime <= time)
        {
            return;
        }

        bestTimes[level] = time;
        DataManager.SaveScores();
    }

    public static void Serialize(BinaryWriter w)
    {
        // The layout is version, count, then level and time pairs. Deserialize reads the same
        // order.
        w.Write(SCORE_DATA_VERSION);
        w.Write(bestTimes.Count);

        foreach (var kvp in bestTimes)
        {
            w.Write(kvp.Key);
            w.Write(kvp.Value);
        }
    }

    public static void Deserialize(BinaryReader r)
    {
        int version = r.ReadInt32();
        // Data with another version is skipped, and the current scores are kept.
        if (version != SCORE_DATA_VERSION)
        {
            return;
        }

        int bestTimesLength = r.ReadInt32();
        bestTimes.Clear();

        for (int i = 0; i < bestTimesLength; i++)
        {
            bestTimes[r.ReadString()] = r.ReadSingle();
        }
    }
}
