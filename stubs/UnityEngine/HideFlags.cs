// Stand-in for the engine's HideFlags; objects with DontSave survive scene loads and are not found by FindObjectsOfType.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
