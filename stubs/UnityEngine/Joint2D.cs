// Stand-in for the engine's Joint2D: holds the body it connects to; joints are not simulated.
namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D m_ConnectedRigidBody;

        public Rigidbody2D connectedBody
        {
            get { return m_ConnectedRigidBody; }
            set { m_ConnectedRigidBody = value; }
        }
    }
}
