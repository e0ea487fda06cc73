// Stand-in for the engine's immediate-mode GUI: draws nothing.
namespace UnityEngine
{
    public class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}
