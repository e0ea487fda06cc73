// Stand-in for the engine's 3D BoxCollider: a box of the given size around its center.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// Even for a disabled collider or an inactive object, this stub still gives the full box,
        /// whereas Unity gives an empty one.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var corners = new Vector3[8];
                for (int i = 0; i < 8; i++)
                    corners[i] = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                return Mesh.Enclose(corners, transform);
            }
        }
    }
}
