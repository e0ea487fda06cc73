// Stand-in for the engine's Physics2D: gravity, a plain fixed step that moves bodies, and queries that answer
// from the enabled colliders of active objects. There is no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Queries test the world shape of each enabled collider in the order the colliders were
    /// registered, and ignore z. So OverlapCircle in this stub returns the first overlapping
    /// collider it meets, unlike the engine, where it returns the overlapping collider with the
    /// lowest z.
    /// </summary>
    public class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // Colliders closer than this count as touching (the engine's contact offset on each side).
        const float ContactDistance = 0.02f;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // Called by the engine loop once per fixed step.
        internal static void Step(float dt)
        {
            Rigidbody2D.all.RemoveAll(b => b == null);
            foreach (var body in Rigidbody2D.all.ToArray())
            {
                if (body != null && body.gameObject.activeInHierarchy)
                    body.Step(dt);
            }
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var circle = Shape.Circle(point, radius);
            foreach (var collider in Colliders(layerMask))
            {
                if (Overlap(circle, collider.WorldShape(), 0f))
                    return collider;
            }
            return null;
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            direction = direction.normalized;
            foreach (var collider in Colliders(layerMask))
            {
                float t;
                Vector2 normal;
                if (Raycast(collider.WorldShape(), origin, direction, out t, out normal) && t <= distance)
                    hits.Add(new RaycastHit2D(collider, origin + direction * t, normal, t, float.IsPositiveInfinity(distance) ? 0f : t / distance));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = Mathf.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
                results[i] = hits[i];
            return count;
        }

        // The enabled colliders of active objects on the layers of the mask.
        internal static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            Collider2D.all.RemoveAll(c => c == null);
            foreach (var collider in Collider2D.all.ToArray())
            {
                if (collider != null && collider.enabled && collider.gameObject.activeInHierarchy && (layerMask & (1 << collider.gameObject.layer)) != 0)
                    yield return collider;
            }
        }

        internal static bool Touching(Collider2D a, Collider2D b)
        {
            // Contacts need a dynamic body on one side, and the colliders of one body never touch each other.
            Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
            if (bodyA == bodyB || !((bodyA != null && !bodyA.isKinematic) || (bodyB != null && !bodyB.isKinematic)))
                return false;
            return Overlap(a.WorldShape(), b.WorldShape(), ContactDistance);
        }

        // A collider's shape in world space: closed paths bound a region (even-odd), open ones are edge chains;
        // everything within radius of the outline belongs to the shape.
        internal sealed class Shape
        {
            public Vector2[][] paths;
            public bool closed;
            public float radius;

            public static Shape Circle(Vector2 center, float radius)
            {
                return new Shape { paths = new[] { new[] { center } }, radius = radius };
            }

            public IEnumerable<Vector2[]> Segments()
            {
                foreach (var path in paths)
                {
                    if (path.Length == 1)
                    {
                        yield return new[] { path[0], path[0] };
                        continue;
                    }
                    int n = closed ? path.Length : path.Length - 1;
                    for (int i = 0; i < n; i++)
                        yield return new[] { path[i], path[(i + 1) % path.Length] };
                }
            }

            public bool Inside(Vector2 p)
            {
                if (!closed)
                    return false;
                bool inside = false;
                foreach (var path in paths)
                {
                    for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    {
                        if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                            inside = !inside;
                    }
                }
                return inside;
            }

            public bool Contains(Vector2 p)
            {
                if (Inside(p))
                    return true;
                foreach (var s in Segments())
                {
                    if (PointSegmentDistance(p, s[0], s[1]) <= radius)
                        return true;
                }
                return false;
            }

            public void Extent(out Vector2 min, out Vector2 max)
            {
                min = new Vector2(float.MaxValue, float.MaxValue);
                max = new Vector2(float.MinValue, float.MinValue);
                foreach (var path in paths)
                {
                    foreach (var p in path)
                    {
                        min = Vector2.Min(min, p);
                        max = Vector2.Max(max, p);
                    }
                }
                min -= new Vector2(radius, radius);
                max += new Vector2(radius, radius);
            }
        }

        internal static bool Overlap(Shape a, Shape b, float tolerance)
        {
            float reach = a.radius + b.radius + tolerance;
            foreach (var sa in a.Segments())
            {
                foreach (var sb in b.Segments())
                {
                    if (SegmentDistance(sa[0], sa[1], sb[0], sb[1]) <= reach)
                        return true;
                }
            }
            foreach (var path in a.paths)
            {
                if (path.Length > 0 && b.Inside(path[0]))
                    return true;
            }
            foreach (var path in b.paths)
            {
                if (path.Length > 0 && a.Inside(path[0]))
                    return true;
            }
            return false;
        }

        // The first point along the ray (unit direction) that lies in the shape; a ray starting inside hits at 0.
        static bool Raycast(Shape shape, Vector2 origin, Vector2 direction, out float t, out Vector2 normal)
        {
            t = float.PositiveInfinity;
            normal = -direction;
            if (shape.Contains(origin))
            {
                t = 0f;
                return true;
            }
            float r = shape.radius;
            foreach (var s in shape.Segments())
            {
                Vector2 along = s[1] - s[0];
                Vector2 side = new Vector2(-along.y, along.x).normalized;
                if (Vector2.Dot(side, direction) > 0)
                    side = -side;
                if (along != Vector2.zero)
                    RaySegment(origin, direction, s[0] + side * r, s[1] + side * r, side, ref t, ref normal);
                if (r > 0)
                {
                    RayCircle(origin, direction, s[0], r, ref t, ref normal);
                    RayCircle(origin, direction, s[1], r, ref t, ref normal);
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        static void RaySegment(Vector2 origin, Vector2 direction, Vector2 a, Vector2 b, Vector2 side, ref float t, ref Vector2 normal)
        {
            Vector2 e = b - a;
            float denominator = Cross(direction, e);
            if (denominator == 0)
                return;
            Vector2 w = a - origin;
            float u = Cross(w, e) / denominator;
            float v = Cross(w, direction) / denominator;
            if (u >= 0 && u < t && v >= 0 && v <= 1)
            {
                t = u;
                normal = side;
            }
        }

        static void RayCircle(Vector2 origin, Vector2 direction, Vector2 center, float r, ref float t, ref Vector2 normal)
        {
            Vector2 m = origin - center;
            float b = Vector2.Dot(m, direction);
            float discriminant = b * b - (m.sqrMagnitude - r * r);
            if (discriminant < 0)
                return;
            float u = -b - Mathf.Sqrt(discriminant);
            if (u >= 0 && u < t)
            {
                t = u;
                normal = (origin + direction * u - center).normalized;
            }
        }

        static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        static float PointSegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float lengthSquared = e.sqrMagnitude;
            float f = lengthSquared == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, e) / lengthSquared);
            return Vector2.Distance(p, a + e * f);
        }

        static float SegmentDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
                return 0f;
            return Mathf.Min(Mathf.Min(PointSegmentDistance(a, c, d), PointSegmentDistance(b, c, d)),
                Mathf.Min(PointSegmentDistance(c, a, b), PointSegmentDistance(d, a, b)));
        }
    }
}
