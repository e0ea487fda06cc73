// Stand-in for the engine's Mesh: holds vertices, triangles, normals, uvs, colours and bounds; nothing is drawn.
// As in the engine, the arrays are copied when read and written.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector3[] normalArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        Color32[] colorArray = new Color32[0];
        int[] triangleArray = new int[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = (Vector3[])value.Clone(); }
        }

        // Setting the triangles also recalculates the bounds.
        public int[] triangles
        {
            get { return (int[])triangleArray.Clone(); }
            set
            {
                triangleArray = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])normalArray.Clone(); }
            set { normalArray = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvArray.Clone(); }
            set { uvArray = (Vector2[])value.Clone(); }
        }

        public Color32[] colors32
        {
            get { return (Color32[])colorArray.Clone(); }
            set { colorArray = (Color32[])value.Clone(); }
        }

        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            normalArray = new Vector3[0];
            uvArray = new Vector2[0];
            colorArray = new Color32[0];
            triangleArray = new int[0];
            bounds = default(Bounds);
        }

        public void MarkDynamic()
        {
        }

        public void Optimize()
        {
        }

        public void RecalculateBounds()
        {
            bounds = Enclose(vertexArray, null);
        }

        // Each vertex gets the normalized sum of the normals of the triangles using it, weighted by their area.
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 normal = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                sums[a] += normal;
                sums[b] += normal;
                sums[c] += normal;
            }
            for (int i = 0; i < sums.Length; i++)
                sums[i] = sums[i].normalized;
            normalArray = sums;
        }

        // The box around the points, moved into world space by the transform when one is given.
        internal static Bounds Enclose(Vector3[] points, Transform transform)
        {
            if (points.Length == 0)
                return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            foreach (var p in points)
            {
                Vector3 q = transform != null ? transform.TransformPoint(p) : p;
                min = Vector3.Min(min, q);
                max = Vector3.Max(max, q);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
