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

        // Reading gives this filter its own mesh first (a copy of the shared one, or a new one), as in the engine.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || m_Mesh.instanceFor != this)
                {
                    m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                    m_Mesh.instanceFor = this;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null)
                    value.instanceFor = this;
            }
        }
    }
}
