/*
 * Holds optional body, helmet and face colors, fills missing ones with a player default, a dimmed
 * body color or a random skin tone, and reads or writes them in a fixed order.
 */
using System;
using System.IO;
using UnityEngine;

public struct CharacterColors {
    public CharacterColors(Color? body = null, Color? helmet = null, Color? face = null) {
        Body = body;
        Helmet = helmet;
        Face = face;
    }

    public Color? Body { get; set; }
    public Color BodyOrDefaultForPlayer(int playerIndex) => Body ?? CustomizeColor.DefaultBodyColorForPlayer(playerIndex);

    public Color? Helmet { get; set; }
    public Color HelmetOrMatchingForPlayer(int playerIndex) => Helmet ?? MatchingHelmetColorForBodyColor(BodyOrDefaultForPlayer(playerIndex));

    public Color? Face { get; set; }
    public Color FaceOrRandom() => Face ?? RandomFaceColor();

    public static Color MatchingHelmetColorForBodyColor(Color bodyColor) {
        // Scales RGB by about 0.898 and keeps alpha; for example, a pure red body gives a helmet
        // red of 229/255.
        const float brightness = 229f / 255f;
        return new Color(bodyColor.r * brightness, bodyColor.g * brightness, bodyColor.b * brightness, bodyColor.a);
    }

    public static Color RandomFaceColor() {
        // A random offset in [-1, 1] and a coin flip choose between the darker and lighter
        // palettes.
        float f = UnityEngine.Random.Range(-1f, 1f);
        if (UnityEngine.Random.Range(0, 2) == 0)
            return DarkerFaceColor(f);
        return LighterFaceColor(f);
    }

    public static Color LighterFaceColor(float f) {
        // Maps f from [-1, 1] onto [-1, 0.6], which limits how far lighter tones shift upward; for
        // example, f = 1 becomes 0.6.
        f = (f + 1f) * 0.8f - 1f;
        float a = 3f * f;
        return new Color((224.3f + 9.6f * a) / 255f, (193.1f + 17f * a) / 255f, (177.6f + 21f * a) / 255f);
    }

    public static Color DarkerFaceColor(float f) {
        float a = 3f * f;
        return new Color((168.8f + 38.5f * a) / 255f, (122.5f + 32.1f * a) / 255f, (96.7f + 26.3f * a) / 255f);
    }

    private static void Serialize(Color? c, BinaryWriter w) {
        // Writes a presence flag, then four floats r, g, b, a only when it is true;
        // DeserializeColorOrNull reads this same layout back.
        w.Write(c.HasValue);
        if (!c.HasValue)
            return;
        Color color = c.Value;
        w.Write(color.r);
        w.Write(color.g);
        w.Write(color.b);
        w.Write(color.a);
    }

    private static Color? DeserializeColorOrNull(BinaryReader r) {
        if (!r.ReadBoolean())
            return null;
        return new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
    }

    public void Serialize(BinaryWriter w) {
        Serialize(Body, w);
        Serialize(Helmet, w);
        Serialize(Face, w);
    }

    /// <summary>
    /// Arguments are evaluated left to right, so the reads follow the Body, Helmet, Face write
    /// order.
    /// </summary>
    public static CharacterColors Deserialize(BinaryReader r) {
        return new CharacterColors(DeserializeColorOrNull(r), DeserializeColorOrNull(r), DeserializeColorOrNull(r));
    }
}
