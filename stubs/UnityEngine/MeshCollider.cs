// Stand-in for the engine's 3D MeshCollider: a collider shaped by a mesh.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public override Bounds bounds
        {
            get { return sharedMesh != null ? Mesh.Enclose(sharedMesh.vertices, transform) : base.bounds; }
        }
    }
}
