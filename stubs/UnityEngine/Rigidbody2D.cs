// Stand-in for the engine's Rigidbody2D: holds mass, velocities and gravity scale; forces change velocity and each
// fixed step (Physics2D.Step) moves the object by velocity and gravity. There is no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> all = new List<Rigidbody2D>();

        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Inertia = 1f;
        [SerializeField] float m_LinearDrag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] bool m_IsKinematic;
        Vector2 force;
        float torque;

        public Rigidbody2D()
        {
            all.Add(this);
        }

        public Vector2 velocity { get; set; }

        // Degrees per second, counter-clockwise.
        public float angularVelocity { get; set; }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public float inertia
        {
            get { return m_Inertia; }
            set { m_Inertia = value; }
        }

        public float drag
        {
            get { return m_LinearDrag; }
            set { m_LinearDrag = value; }
        }

        public float angularDrag
        {
            get { return m_AngularDrag; }
            set { m_AngularDrag = value; }
        }

        public float gravityScale
        {
            get { return m_GravityScale; }
            set { m_GravityScale = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        /// <summary>
        /// Reads and writes go straight to the transform here; in the engine the body keeps its own
        /// position, and the transform follows it only when the physics step syncs them.
        /// </summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // Degrees around z.
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set
            {
                var euler = transform.eulerAngles;
                transform.eulerAngles = new Vector3(euler.x, euler.y, value);
            }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
                velocity += force / mass;
            else
                this.force += force;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
                angularVelocity += torque / inertia * Mathf.Rad2Deg;
            else
                this.torque += torque;
        }

        // Whether any collider of this body touches a collider on the layers of the mask.
        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            foreach (var collider in Physics2D.Colliders(Physics2D.AllLayers))
            {
                if (collider.attachedRigidbody == this && collider.IsTouchingLayers(layerMask))
                    return true;
            }
            return false;
        }

        // One fixed step: forces and gravity change the velocities, drag slows them, then the object moves.
        internal void Step(float dt)
        {
            if (isKinematic)
            {
                force = Vector2.zero;
                torque = 0f;
            }
            else
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                velocity *= 1f / (1f + dt * drag);
                angularVelocity += torque / inertia * Mathf.Rad2Deg * dt;
                angularVelocity *= 1f / (1f + dt * angularDrag);
                force = Vector2.zero;
                torque = 0f;
            }
            if (velocity != Vector2.zero)
                position += velocity * dt;
            if (angularVelocity != 0f)
                rotation += angularVelocity * dt;
        }
    }
}
