/*
 * Holds each player's character colors in one static map and saves through DataManager whenever a
 * set actually changes a player's colors. It also reads and writes the map as a versioned binary
 * block: the version, the count, then key and value pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LocalPlayerColorAssignments : MonoBehaviour
{
    const int COLOR_DATA_VERSION = 1;

    static Dictionary<PlayerID, CharacterColors> colors = new Dictionary<PlayerID, CharacterColors>();

    public static CharacterColors GetColors(PlayerID id)
    {
        var c = new CharacterColors();
        colors.TryGetValue(id, out c);
        return c;
    }

    public static void SetColors(PlayerID id, CharacterColors c)
    {
        var oldColors = GetColors(id);

        // Default colors are stored as no entry, so GetColors returns the same default either way.
        if (c.Equals(default(CharacterColors)))
        {
            colors.Remove(id);
        }
        else
        {
            colors[id] = c;
        }

        if (!oldColors.Equals(c))
        {
            DataManager.SaveColors();
        }
    }

    public static void Serialize(BinaryWriter w)
    {
        w.Write(COLOR_DATA_VERSION);
        w.Write(colors.Count);

        foreach (var kvp in colors)
        {
            kvp.Key.Serialize(w);
            kvp.Value.Serialize(w);
        }
    }

    public static void Deserialize(BinaryReader r)
    {
        int version = r.ReadInt32();
        // A mismatched version returns before clearing, which leaves the current map in place and
        // the rest of the stream unread.
        if (version != COLOR_DATA_VERSION)
        {
            return;
        }

        int colorsLength = r.ReadInt32();
        colors.Clear();

        for (int i = 0; i < colorsLength; i++)
        {
            colors[PlayerID.Deserialize(r)] = CharacterColors.Deserialize(r);
        }
    }
}
