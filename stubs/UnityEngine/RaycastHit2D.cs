// Stand-in for the engine's RaycastHit2D: where a Physics2D ray met a collider.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            this.fraction = fraction;
        }

        /// <summary>
        /// Unity also converts a hit to bool (true when it has a collider); this stub does not, so
        /// test collider against null.
        /// </summary>
        public Collider2D collider { get; }

        public Vector2 point { get; }

        public Vector2 normal { get; }

        public float distance { get; }

        public float fraction { get; }
    }
}
