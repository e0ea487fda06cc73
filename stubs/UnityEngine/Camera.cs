// Stand-in for the engine's Camera: a perspective projection from its transform, field of view and aspect; it draws nothing.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float? aspectValue;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera")); }
        }

        public float fieldOfView { get; set; } = 60f;

        // The screen's width over height unless the host sets another.
        public float aspect
        {
            get { return aspectValue ?? (float)Screen.width / Screen.height; }
            set { aspectValue = value; }
        }

        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        // Half the view's height at one unit in front of the camera.
        float HalfHeight
        {
            get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        // z is the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = position.z * HalfHeight;
            var local = new Vector3((2f * position.x - 1f) * h * aspect, (2f * position.y - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = local.z * HalfHeight;
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }
    }
}
