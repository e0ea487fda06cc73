// Stand-in for the engine's Collider2D: a 2D shape on an object, offset from its transform; Physics2D queries
// read the shapes of enabled colliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();

        [SerializeField] Vector2 m_Offset;
        [SerializeField] bool m_IsTrigger;

        protected Collider2D()
        {
            all.Add(this);
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        // The body on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        public Bounds bounds
        {
            get
            {
                Vector2 min, max;
                WorldShape().Extent(out min, out max);
                Vector3 center = (min + max) * 0.5f;
                center.z = transform.position.z;
                return new Bounds(center, max - min);
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return WorldShape().Contains(point);
        }

        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            if (!enabled || !gameObject.activeInHierarchy)
                return false;
            foreach (var other in Physics2D.Colliders(layerMask))
            {
                if (other != this && Physics2D.Touching(this, other))
                    return true;
            }
            return false;
        }

        internal abstract Physics2D.Shape WorldShape();

        // A point given relative to the offset, in world space: 2D physics takes the position's x and y, the
        // rotation around z and the scale in x and y.
        internal Vector2 WorldPoint(Vector2 local)
        {
            var t = transform;
            Vector2 scale = t.lossyScale;
            Vector2 p = Vector2.Scale(local + offset, scale);
            float angle = t.eulerAngles.z * Mathf.Deg2Rad;
            float cos = Mathf.Cos(angle), sin = Mathf.Sin(angle);
            return (Vector2)t.position + new Vector2(p.x * cos - p.y * sin, p.x * sin + p.y * cos);
        }

        internal float WorldLength(float length)
        {
            Vector2 scale = transform.lossyScale;
            return length * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
        }
    }
}
