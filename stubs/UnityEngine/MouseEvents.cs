// Stand-in for the engine's mouse events: each frame before Update, the collider under the mouse as seen from
// Camera.main gets OnMouseEnter and OnMouseExit as the pointer comes and goes, OnMouseDown when the left button goes
// down over it; OnMouseUp goes to the object the button went down on, and OnMouseUpAsButton too when it goes up over it.
namespace UnityEngine
{
    internal static class MouseEvents
    {
        static GameObject hovered, pressed;

        internal static void Reset()
        {
            hovered = pressed = null;
        }

        internal static void Send()
        {
            var hit = UnderMouse();
            if (hit != hovered)
            {
                Message(hovered, "OnMouseExit");
                Message(hit, "OnMouseEnter");
                hovered = hit;
            }
            if (Input.GetMouseButtonDown(0) && hit != null)
            {
                pressed = hit;
                Message(hit, "OnMouseDown");
            }
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                Message(pressed, "OnMouseUp");
                if (hit == pressed)
                    Message(pressed, "OnMouseUpAsButton");
                pressed = null;
            }
        }

        static void Message(GameObject target, string message)
        {
            if (target != null)
                target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }

        // The nearest enabled collider, 3D (by its bounds) or 2D (by its shape where the ray crosses its plane),
        // along the ray from the camera through the mouse position; the object of its body where it has one.
        static GameObject UnderMouse()
        {
            var camera = Camera.main;
            if (camera == null)
                return null;
            Vector3 origin = camera.transform.position;
            Vector3 direction = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1f)) - origin;
            GameObject nearest = null;
            float nearestDistance = float.PositiveInfinity;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.enabled && Distance(collider.bounds, origin, direction, out float t) && t < nearestDistance)
                {
                    nearestDistance = t;
                    nearest = Receiver(collider, collider.attachedRigidbody);
                }
            }
            foreach (var collider in Physics2D.Colliders(Physics2D.AllLayers))
            {
                if (direction.z == 0)
                    break;
                float t = (collider.transform.position.z - origin.z) / direction.z;
                if (t >= 0 && t < nearestDistance && collider.OverlapPoint(origin + direction * t))
                {
                    nearestDistance = t;
                    nearest = Receiver(collider, collider.attachedRigidbody);
                }
            }
            return nearest;
        }

        static GameObject Receiver(Component collider, Component body)
        {
            return body != null ? body.gameObject : collider.gameObject;
        }

        // Where the ray enters the box, in multiples of direction (0 from inside).
        static bool Distance(Bounds box, Vector3 origin, Vector3 direction, out float t)
        {
            float near = 0, far = float.PositiveInfinity;
            Vector3 min = box.min, max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (direction[axis] == 0)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                        near = float.PositiveInfinity;
                    continue;
                }
                float a = (min[axis] - origin[axis]) / direction[axis], b = (max[axis] - origin[axis]) / direction[axis];
                near = Mathf.Max(near, Mathf.Min(a, b));
                far = Mathf.Min(far, Mathf.Max(a, b));
            }
            t = near;
            return near <= far;
        }
    }
}
