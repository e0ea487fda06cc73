// Stand-in for the engine's object copying behind Instantiate: copies a whole hierarchy with what the engine would
// serialize, pointing references inside the hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;

        // The copy of the GameObject (or the component's GameObject) is a root named "X(Clone)" at the original's world
        // position and rotation unless place moves it; Awake and OnEnable run on it once it is complete.
        internal static Object Clone(Object original, Action<Transform> place)
        {
            var from = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = new GameObject(from.name + "(Clone)");
            root.activeValue = false;
            CopyTree(from, root, map);
            root.transform.localPosition = from.transform.position;
            root.transform.localRotation = from.transform.rotation;
            place?.Invoke(root.transform);
            foreach (var pair in map)
                if (pair.Key is Component component && !(component is Transform))
                    CopyFields(component, (Component)pair.Value, map);
            root.activeValue = from.activeSelf;
            if (root.activeInHierarchy)
                EngineLoop.Activate(root);
            return map[original];
        }

        static void CopyTree(GameObject from, GameObject to, Dictionary<Object, Object> map)
        {
            map[from] = to;
            map[from.transform] = to.transform;
            to.layer = from.layer;
            to.tag = from.tag;
            to.isStatic = from.isStatic;
            to.hideFlags = from.hideFlags;
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localRotation = from.transform.localRotation;
            to.transform.localScale = from.transform.localScale;
            foreach (var component in from.components)
            {
                if (component is Transform)
                    continue;
                var copy = (Component)Activator.CreateInstance(component.GetType());
                to.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in from.transform.children)
            {
                var childCopy = new GameObject(child.name);
                childCopy.activeValue = child.gameObject.activeSelf;
                childCopy.transform.SetParentOnly(to.transform);
                CopyTree(child.gameObject, childCopy, map);
            }
        }

        // Engine stand-in classes: every field below the core classes (their bookkeeping) except event handlers. Game
        // classes: public or [SerializeField] fields of types the engine serializes.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour behaviour)
                ((Behaviour)to).enabled = behaviour.enabled;
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags))
                {
                    if (type.Assembly == stubs ? typeof(Delegate).IsAssignableFrom(field.FieldType) : !Serialized(field))
                        continue;
                    field.SetValue(to, Copy(field.GetValue(from), map));
                }
            }
        }

        static bool Serialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly
                && !field.IsDefined(typeof(NonSerializedAttribute)) && Serializable(field.FieldType, true);
        }

        static bool Serializable(Type type, bool collection)
        {
            if (type.IsArray)
                return collection && type.GetArrayRank() == 1 && Serializable(type.GetElementType(), false);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return collection && Serializable(type.GetGenericArguments()[0], false);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || type.Assembly == stubs && type.IsValueType || CustomSerializable(type);
        }

        // The game's own [Serializable] classes and structs (not the framework's).
        static bool CustomSerializable(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsGenericType
                && !type.Assembly.GetName().Name.StartsWith("System");
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null list, array or [Serializable] object stays null in the copy here, whereas
                // Unity's serialization gives the copy an empty collection or a new default
                // object.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(Copy(array.GetValue(i), map), i);
                    return arrayCopy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    list.Add(Copy(item, map));
                return list;
            }
            if (type.IsValueType || !CustomSerializable(type))
                return value;
            var instance = Activator.CreateInstance(type, true);
            for (var t = type; t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Serialized(field))
                        field.SetValue(instance, Copy(field.GetValue(value), map));
            return instance;
        }
    }
}
