// Stand-in for the engine's DistanceJoint2D: holds the distance to keep between the anchors.
namespace UnityEngine
{
    public class DistanceJoint2D : AnchoredJoint2D
    {
        [SerializeField] float m_Distance = 1f;

        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }
    }
}
