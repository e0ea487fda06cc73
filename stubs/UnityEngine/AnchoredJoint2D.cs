// Stand-in for the engine's AnchoredJoint2D: a joint with an anchor on each body, in each body's local space.
namespace UnityEngine
{
    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] Vector2 m_Anchor;
        [SerializeField] Vector2 m_ConnectedAnchor;

        public Vector2 anchor
        {
            get { return m_Anchor; }
            set { m_Anchor = value; }
        }

        public Vector2 connectedAnchor
        {
            get { return m_ConnectedAnchor; }
            set { m_ConnectedAnchor = value; }
        }
    }
}
