// Stand-in for the engine's Object: name, hide flags, the engine's null rules, Destroy, Instantiate and the object searches.
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        // A destroyed object compares equal to null and converts to false, as in the engine.
        static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null)) return !Alive(b);
            if (ReferenceEquals(b, null)) return !Alive(a);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !Alive(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return Alive(this) ? name + " (" + GetType().FullName + ")" : "null";
        }

        // Destroyed at the end of the frame in which the delay has passed (scaled time).
        public static void Destroy(Object obj, float t = 0f)
        {
            if (Alive(obj))
                EngineLoop.destroyQueue.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (Alive(obj))
                obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        // The root survives Application.LoadLevel.
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            go.dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, t => { t.position = position; t.rotation = rotation; });
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        // Active objects only; objects that are never saved (HideFlags.DontSave) are left out, as in the engine.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.AllObjects(false).OfType<T>().ToArray();
        }
    }
}
