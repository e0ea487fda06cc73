// Stand-in for the engine's BoxCollider2D: a rectangle of the given size around the offset.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Physics2D.Shape WorldShape()
        {
            Vector2 h = size * 0.5f;
            var corners = new[] { WorldPoint(new Vector2(-h.x, -h.y)), WorldPoint(new Vector2(h.x, -h.y)), WorldPoint(new Vector2(h.x, h.y)), WorldPoint(new Vector2(-h.x, h.y)) };
            return new Physics2D.Shape { paths = new[] { corners }, closed = true };
        }
    }
}
