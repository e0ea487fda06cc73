// Stand-in for the engine's Component: a part of a GameObject; the lookups and messages go to its GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        // Lifecycle bookkeeping of the stand-in: Awake sent, Start sent, OnEnable sent (and no OnDisable since).
        internal GameObject attachedTo;
        internal bool awake, started, onEnabled;

        public GameObject gameObject
        {
            get { return attachedTo; }
        }

        public Transform transform
        {
            get { return attachedTo.transform; }
        }

        public T GetComponent<T>()
        {
            return attachedTo.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return attachedTo.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return attachedTo.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return attachedTo.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return attachedTo.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return attachedTo.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            attachedTo.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            attachedTo.SendMessage(methodName, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            attachedTo.BroadcastMessage(methodName, parameter, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            attachedTo.BroadcastMessage(methodName, options);
        }

        // Destroying a Transform is refused by the engine; other components leave their object, after OnDisable and OnDestroy.
        internal override void DestroyNow()
        {
            if (this is Transform)
                return;
            EngineLoop.Disable(this);
            (this as MonoBehaviour)?.StopAllCoroutines();
            if (awake)
                EngineLoop.Send(this, "OnDestroy");
            attachedTo.components.Remove(this);
            destroyed = true;
        }
    }
}
