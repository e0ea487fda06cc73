// Stand-in for the engine's MeshFilter: the mesh a MeshRenderer would draw.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }
}
