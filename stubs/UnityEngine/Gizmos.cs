// Stand-in for the engine's scene-view Gizmos: holds colour and matrix, draws nothing.
namespace UnityEngine
{
    public class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
