// Stand-in for the engine's RenderingPath (a Camera setting; nothing is drawn here).
namespace UnityEngine
{
    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0
    }
}
