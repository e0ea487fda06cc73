// Stand-in for the engine's player loop, and the host's handle on it: steps frames, sends the script messages
// (by reflection, as the engine does), runs coroutines, destroys at the end of the frame and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<Component> pendingStarts = new List<Component>();
        static readonly List<(int index, bool additive)> pendingLoads = new List<(int, bool)>();
        static readonly Dictionary<(Type, string), (MethodInfo method, int parameters)[]> methods =
            new Dictionary<(Type, string), (MethodInfo, int)[]>();
        static bool inFrame, building;

        // The length of one host frame in seconds (unscaled).
        public static float FrameTime { get; set; } = 1f / 60f;

        // One frame: fixed steps (FixedUpdate, then 2D physics) while fixed time lags behind, Start where due, the
        // mouse events, Update, coroutines, the animation step, LateUpdate, OnGUI, then the destroys and scene loads
        // left for the end of the frame.
        public static void Step()
        {
            inFrame = true;
            Input.NextFrame();
            Time.BeginFrame(FrameTime);
            while (Time.NextFixedStep())
            {
                RunStarts();
                Dispatch("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            RunStarts();
            MouseEvents.Send();
            Dispatch("Update");
            foreach (var coroutine in coroutines.ToArray())
                if (coroutine.Ready)
                    coroutine.Advance();
            foreach (var component in Running())
                if (component.onEnabled && component is Animator animator)
                    animator.Animate();
            Dispatch("LateUpdate");
            Dispatch("OnGUI");
            for (int i = 0; i < destroyQueue.Count;)
            {
                var (obj, time) = destroyQueue[i];
                if (time > Time.time)
                {
                    i++;
                    continue;
                }
                destroyQueue.RemoveAt(i);
                Object.DestroyImmediate(obj);
            }
            while (pendingLoads.Count > 0)
            {
                var (index, additive) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadNow(index, additive);
            }
            inFrame = false;
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
                Step();
        }

        // Destroys every object at once (with OnDisable and OnDestroy), drops pending work and resets time, input and
        // the loaded level; the registered levels stay.
        public static void Reset()
        {
            foreach (var o in objects.ToArray())
                if (o.transform.parent is null)
                    Object.DestroyImmediate(o);
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingStarts.Clear();
            pendingLoads.Clear();
            inFrame = false;
            Time.Reset();
            Input.Reset();
            MouseEvents.Reset();
            Application.Reset();
        }

        // Runs build as a scene load does: Awake and OnEnable of what it makes (and of anything else active that has
        // not had them) come once it has returned, so the components' fields set there are seen by their Awake.
        public static void Build(Action build)
        {
            bool outer = building;
            building = true;
            build();
            building = outer;
            if (outer)
                return;
            foreach (var o in objects.ToArray())
                foreach (var component in o.components.ToArray())
                    if (o.activeInHierarchy)
                        Wake(component);
        }

        // A prefab: an object kept out of the scenes (no messages, not found by Find or FindObjectsOfType, kept by
        // scene loads) for Instantiate to copy; the copies are ordinary active objects.
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        // Sends a message to every component of every active object, as the engine does for its network events.
        public static void SendToAll(string method, params object[] args)
        {
            foreach (var component in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToArray())
                Send(component, method, args);
        }

        // Calls the method of that name that the component's class (or a base class) declares, public or not, taking
        // at most the given arguments; an IEnumerator it returns runs as a coroutine. Exceptions are logged, as the
        // engine does. False when the component has no such method.
        internal static bool Send(Component component, string method, params object[] args)
        {
            if (component.destroyed)
                return false;
            var type = component.GetType();
            if (!methods.TryGetValue((type, method), out var candidates))
                methods[(type, method)] = candidates = Declared(type, method);
            var (found, count) = candidates.FirstOrDefault(c => c.parameters <= args.Length);
            if (found == null)
                return false;
            try
            {
                var result = found.Invoke(component, count == args.Length ? args : args.Take(count).ToArray());
                if (result is IEnumerator routine && component is MonoBehaviour behaviour)
                    behaviour.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
            return true;
        }

        // Most derived first, and the one taking most arguments first.
        static (MethodInfo, int)[] Declared(Type type, string method)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var found = new List<(MethodInfo, int)>();
            for (var t = type; t != null; t = t.BaseType)
                found.AddRange(t.GetMethods(flags).Where(m => m.Name == method).Select(m => (m, m.GetParameters().Length)));
            return found.OrderByDescending(m => m.Item2).ToArray();
        }

        static void Dispatch(string message)
        {
            foreach (var component in Running())
                if (component.onEnabled)
                    Send(component, message);
        }

        // The components that have started, as they stand now.
        static Component[] Running()
        {
            return objects.SelectMany(o => o.components).Where(c => c.started).ToArray();
        }

        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var due = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (var component in due)
                {
                    if (!component.onEnabled || component.started)
                        continue;
                    component.started = true;
                    Send(component, "Start");
                }
            }
        }

        // Awake once, then OnEnable when the component is enabled (behaviours) and its object still active.
        internal static void Wake(Component component)
        {
            if (component.destroyed || building)
                return;
            if (!component.awake)
            {
                component.awake = true;
                Send(component, "Awake");
            }
            if (component.attachedTo.activeInHierarchy && (!(component is Behaviour behaviour) || behaviour.enabled))
                Enable(component);
        }

        internal static void Enable(Component component)
        {
            if (component.onEnabled || component.destroyed)
                return;
            component.onEnabled = true;
            if (!component.started)
                pendingStarts.Add(component);
            Send(component, "OnEnable");
        }

        internal static void Disable(Component component)
        {
            if (!component.onEnabled)
                return;
            component.onEnabled = false;
            Send(component, "OnDisable");
        }

        internal static void ActiveChanged(GameObject o, bool was)
        {
            if (o.activeInHierarchy == was)
                return;
            if (was)
                Deactivate(o);
            else
                Activate(o);
        }

        internal static void Activate(GameObject o)
        {
            foreach (var component in o.components.ToArray())
            {
                if (!o.activeInHierarchy)
                    return;
                Wake(component);
            }
            foreach (var child in o.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject o)
        {
            foreach (var component in o.components.ToArray())
            {
                Disable(component);
                (component as MonoBehaviour)?.StopAllCoroutines();
            }
            foreach (var child in o.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        // Every object and its components; unless all, only active objects that are saved with the scene.
        internal static IEnumerable<Object> AllObjects(bool all)
        {
            return objects.Where(o => all || o.activeInHierarchy && (o.hideFlags & HideFlags.DontSave) == 0)
                .SelectMany(o => o.components.Prepend<Object>(o));
        }

        // In a frame the load waits for the end of the frame, as in the engine; outside one it happens at once.
        internal static void Load(int index, bool additive)
        {
            if (inFrame)
                pendingLoads.Add((index, additive));
            else
                LoadNow(index, additive);
        }

        // A full load first destroys the scene's roots not kept by DontDestroyOnLoad or HideFlags.DontSave.
        static void LoadNow(int index, bool additive)
        {
            if (!additive)
            {
                foreach (var o in objects.ToArray())
                    if (o.transform.parent is null && !o.dontDestroyOnLoad && !o.prefab && (o.hideFlags & HideFlags.DontSave) == 0)
                        Object.DestroyImmediate(o);
                Application.loadedLevel = index;
                Time.LevelLoaded();
            }
            Build(Application.Builder(index));
        }
    }
}
