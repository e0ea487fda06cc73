// Stand-in for the engine's PolygonCollider2D: closed paths around the offset; a path inside another is a hole.
using System;

namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[][] m_Paths = new Vector2[0][];

        // Changing the path count keeps the paths that stay and adds empty ones.
        public int pathCount
        {
            get { return m_Paths.Length; }
            set
            {
                var paths = new Vector2[value][];
                for (int i = 0; i < value; i++)
                    paths[i] = i < m_Paths.Length ? m_Paths[i] : new Vector2[0];
                m_Paths = paths;
            }
        }

        // Reading and writing copy the points, as in the engine.
        public Vector2[] GetPath(int index)
        {
            return (Vector2[])m_Paths[index].Clone();
        }

        public void SetPath(int index, Vector2[] points)
        {
            var paths = (Vector2[][])m_Paths.Clone();
            paths[index] = (Vector2[])points.Clone();
            m_Paths = paths;
        }

        internal override Physics2D.Shape WorldShape()
        {
            var world = Array.ConvertAll(m_Paths, path => Array.ConvertAll(path, WorldPoint));
            return new Physics2D.Shape { paths = Array.FindAll(world, path => path.Length > 0), closed = true };
        }
    }
}
