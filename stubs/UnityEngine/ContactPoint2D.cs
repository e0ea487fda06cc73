// Stand-in for the engine's ContactPoint2D: one contact of a Collision2D; the host builds them.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider = null, Collider2D otherCollider = null)
        {
            this.point = point;
            this.normal = normal;
            this.collider = collider;
            this.otherCollider = otherCollider;
        }

        public Vector2 point { get; }

        // Points from the other collider toward the one receiving the message.
        public Vector2 normal { get; }

        public Collider2D collider { get; }

        public Collider2D otherCollider { get; }
    }
}
