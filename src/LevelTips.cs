using System.Collections.Generic;
using System.IO;

/// <summary>
/// The levels whose tip has been shown, so each level's tip is shown once; saved through
/// DataManager.
/// </summary>
public static class LevelTips
{
    const int TIPS_DATA_VERSION = 1;

    static HashSet<string> shown = new HashSet<string>();

    public static void Serialize(BinaryWriter w)
    {
        // The layout is version, count, then the levels. Deserialize reads the same order.
        w.Write(TIPS_DATA_VERSION);
        w.Write(shown.Count);

        foreach (var level in shown)
        {
            w.Write(level);
        }
    }

    public static void Deserialize(BinaryReader r)
    {
        int version = r.ReadInt32();
        // Data with another version is skipped, and the current tips are kept.
        if (version != TIPS_DATA_VERSION)
        {
            return;
        }

        int shownLength = r.ReadInt32();
        shown.Clear();

        for (int i = 0; i < shownLength; i++)
        {
            shown.Add(r.ReadString());
        }
    }
}
