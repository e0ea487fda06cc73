// Stand-in for the engine's Collision2D: what OnCollision*2D receives about the other collider; the host builds it.
namespace UnityEngine
{
    public class Collision2D
    {
        // collider is the other object's collider; each contact normal points toward the receiver.
        public Collision2D(Collider2D collider, ContactPoint2D[] contacts, Vector2 relativeVelocity = default(Vector2))
        {
            this.collider = collider;
            this.contacts = contacts;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider2D collider { get; }

        public ContactPoint2D[] contacts { get; }

        public Vector2 relativeVelocity { get; }

        public Rigidbody2D rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        // The other body's object when it has one, else the other collider's object.
        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; }
        }
    }
}
