// Stand-in for the engine's 3D Rigidbody: holds its inertia values; 3D physics is not simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 inertiaTensor { get; set; } = Vector3.one;

        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
    }
}
