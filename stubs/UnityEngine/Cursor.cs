// Stand-in for the engine's Cursor: holds whether the game shows the mouse cursor.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
