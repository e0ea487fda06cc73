// Stand-in for the engine's Input: holds what the host sets (keys and mouse buttons by the engine's key names,
// axes, mouse, touches, joysticks); key edges are taken between frames.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> thisFrame = new HashSet<string>(), lastFrame = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touches = new Touch[0];
        static string[] joystickNames = new string[0];

        // The engine's name of a key: "a", "1", "space", "left shift", "up", "left ctrl", "joystick 1 button 0", "mouse 0".
        static string Name(KeyCode key)
        {
            var name = key.ToString();
            if (name.StartsWith("Alpha"))
                return name.Substring(5);
            name = Regex.Replace(name, "(?<=[a-z])(?=[A-Z0-9])|(?<=[0-9])(?=[A-Z])", " ").ToLowerInvariant();
            return name.Replace(" arrow", "").Replace("control", "ctrl");
        }

        // Host: holds a key (or "mouse 0".."mouse 2") down or lets it go; seen from the next frame on.
        public static void SetKey(string name, bool down)
        {
            if (down)
                held.Add(name);
            else
                held.Remove(name);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            SetKey(Name(key), down);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void SetTouches(params Touch[] current)
        {
            touches = current;
        }

        public static void SetJoystickNames(params string[] names)
        {
            joystickNames = names;
        }

        internal static void NextFrame()
        {
            lastFrame = thisFrame;
            thisFrame = new HashSet<string>(held);
        }

        internal static void Reset()
        {
            held.Clear();
            thisFrame.Clear();
            lastFrame.Clear();
            axes.Clear();
            touches = new Touch[0];
            joystickNames = new string[0];
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            touchSupported = false;
        }

        public static bool GetKey(string name)
        {
            return thisFrame.Contains(name);
        }

        public static bool GetKeyDown(string name)
        {
            return thisFrame.Contains(name) && !lastFrame.Contains(name);
        }

        public static bool GetKeyUp(string name)
        {
            return lastFrame.Contains(name) && !thisFrame.Contains(name);
        }

        public static bool GetKey(KeyCode key)
        {
            return GetKey(Name(key));
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetKeyDown(Name(key));
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey("mouse " + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown("mouse " + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp("mouse " + button);
        }

        // Axes hold the value the host set, without the engine's smoothing.
        public static float GetAxisRaw(string axisName)
        {
            return axes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        public static Vector3 mousePosition { get; set; }

        public static Vector2 mouseScrollDelta { get; set; }

        public static bool touchSupported { get; set; }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static string[] GetJoystickNames()
        {
            return joystickNames;
        }

        // The stand-in knows no joystick models, so none is preconfigured.
        public static bool IsJoystickPreconfigured(string name)
        {
            // Always false here, whatever the name.
            return false;
        }
    }
}
