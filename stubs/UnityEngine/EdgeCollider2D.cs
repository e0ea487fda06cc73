// Stand-in for the engine's EdgeCollider2D: an open chain of segments through its points, thickened by edgeRadius.
namespace UnityEngine
{
    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        [SerializeField] float m_EdgeRadius;

        // Reading and writing copy the array, as in the engine.
        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = (Vector2[])value.Clone(); }
        }

        public float edgeRadius
        {
            get { return m_EdgeRadius; }
            set { m_EdgeRadius = value; }
        }

        internal override Physics2D.Shape WorldShape()
        {
            var world = new Vector2[m_Points.Length];
            for (int i = 0; i < world.Length; i++)
                world[i] = WorldPoint(m_Points[i]);
            return new Physics2D.Shape { paths = new[] { world }, radius = WorldLength(edgeRadius) };
        }
    }
}
