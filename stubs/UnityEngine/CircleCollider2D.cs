// Stand-in for the engine's CircleCollider2D: a circle of the given radius around the offset.
namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Physics2D.Shape WorldShape()
        {
            return Physics2D.Shape.Circle(WorldPoint(Vector2.zero), WorldLength(radius));
        }
    }
}
