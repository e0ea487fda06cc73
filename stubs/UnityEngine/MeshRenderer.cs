// Stand-in for the engine's MeshRenderer: draws nothing; its bounds are those of its MeshFilter's mesh in world space.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null)
                    return base.bounds;
                Bounds local = mesh.bounds;
                Vector3 min = local.min, max = local.max;
                var corners = new Vector3[8];
                for (int i = 0; i < 8; i++)
                    corners[i] = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                return Mesh.Enclose(corners, transform);
            }
        }
    }
}
