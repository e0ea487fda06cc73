// Stand-in for the engine's 3D Collider: can be enabled and has world bounds; 3D physics is not simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // The body on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
