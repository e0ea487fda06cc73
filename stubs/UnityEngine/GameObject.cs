// Stand-in for the engine's GameObject: components, active state, layer, tag, lookups, messages and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // A prefab is an asset, not in any scene: never active in the hierarchy, so it gets no messages.
        internal bool dontDestroyOnLoad, prefab;
        internal bool activeValue = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineLoop.objects.Add(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform { get; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public bool activeSelf
        {
            get { return activeValue; }
        }

        public bool activeInHierarchy
        {
            get { return activeValue && (transform.parent is null ? !prefab : transform.parent.gameObject.activeInHierarchy); }
        }

        // Becoming active in the hierarchy sends Awake (once) and OnEnable down the hierarchy; becoming inactive sends
        // OnDisable and stops the coroutines.
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeValue = value;
            EngineLoop.ActiveChanged(this, was);
        }

        internal void Attach(Component component)
        {
            component.attachedTo = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // The components named by [RequireComponent] are added first when missing; Awake and OnEnable follow at
        // once on an active object.
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.m_Type0) is null)
                    AddComponent(require.m_Type0);
            var component = (Component)Activator.CreateInstance(componentType);
            Attach(component);
            if (activeInHierarchy)
                EngineLoop.Wake(component);
            return component;
        }

        // This object and its descendants depth first, or its ancestors from itself up; inactive ones only on request.
        IEnumerable<Component> Family(bool down, bool includeInactive)
        {
            var objects = down ? Descendants(this) : Ancestors();
            return objects.Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.components);
        }

        static IEnumerable<GameObject> Descendants(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children)
                foreach (var o in Descendants(child.gameObject))
                    yield return o;
        }

        IEnumerable<GameObject> Ancestors()
        {
            for (var t = transform; !(t is null); t = t.parent)
                yield return t.gameObject;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return Family(true, includeInactive).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Family(true, includeInactive).OfType<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Family(true, includeInactive).Where(type.IsInstanceOfType).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return Family(false, false).OfType<T>().FirstOrDefault();
        }

        // Messages reach every component of active objects, enabled or not; with RequireReceiver a message that
        // nobody takes is an error.
        void Message(IEnumerable<Component> receivers, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var component in receivers.ToArray())
                received |= EngineLoop.Send(component, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Message(activeInHierarchy ? components : Enumerable.Empty<Component>(), methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Message(Family(true, false), methodName, parameter, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        // A path ("a/b/c", "/root/b" for a root) or a plain name; active objects only.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split('/');
            foreach (var o in EngineLoop.objects)
            {
                if (o.name != parts[0] || !o.activeInHierarchy || rooted && !(o.transform.parent is null))
                    continue;
                var found = o.transform.FindPath(parts, 1);
                if (!(found is null) && found.gameObject.activeInHierarchy)
                    return found.gameObject;
            }
            return null;
        }

        // OnDisable down the hierarchy, then OnDestroy on every component, parents first; the object leaves its parent.
        internal override void DestroyNow()
        {
            if (activeInHierarchy)
                EngineLoop.Deactivate(this);
            transform.SetParentOnly(null);
            DestroyTree();
        }

        void DestroyTree()
        {
            foreach (var component in components.ToArray())
                component.DestroyNow();
            destroyed = transform.destroyed = true;
            EngineLoop.objects.Remove(this);
            foreach (var child in transform.children.ToArray())
                child.gameObject.DestroyTree();
        }
    }
}
