// Stand-in for the engine's WheelJoint2D: joins a wheel body to a vehicle; not simulated.
namespace UnityEngine
{
    public class WheelJoint2D : AnchoredJoint2D
    {
    }
}
