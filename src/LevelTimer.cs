using UnityEngine;

/// <summary>
/// Times a level from when it has loaded everywhere to its completion, in game time, so time spent
/// paused does not count.
/// </summary>
public static class LevelTimer {
    static float startTime;

    /// <summary>
    /// Null until the level is complete; then the time it took, in seconds.
    /// </summary>
    public static float? LevelTime { get; private set; }

    public static float Elapsed {
        get { return Time.timeSinceLevelLoad - startTime; }
    }

    public static void Restart() {
        startTime = Time.timeSinceLevelLoad;
        LevelTime = null;
    }

    public static void Stop(float levelTime) {
        LevelTime = levelTime;
    }
}
