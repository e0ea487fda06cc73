using UnityEngine;

public class Dock : MonoBehaviour
{
    public Rigidbody2D dockWithJoints;
    public Rigidbody2D toDock;

    private DistanceJoint2D[] joints;
    private float[] velocities;

    private void Start()
    {
        joints = dockWithJoints.GetComponents<DistanceJoint2D>();

        var dockWithTransform = dockWithJoints.transform;
        var toDockTransform = toDock.transform;

        int jointCount = joints.Length;
        for (int i = 0; i < jointCount; ++i)
        {
            var joint = joints[i];
            // Starting at the real gap means enabling the joints causes no sudden jump.
            joint.distance = Vector3.Distance(
                dockWithTransform.TransformPoint(joint.anchor),
                toDockTransform.TransformPoint(joint.connectedAnchor)
            );
            joint.connectedBody = toDock;
            joint.enabled = true;
        }

        velocities = new float[jointCount];
    }

    private void Update()
    {
        var dockWithTransform = dockWithJoints.transform;
        var toDockTransform = toDock.transform;

        int jointCount = joints.Length;
        for (int i = 0; i < jointCount; ++i)
        {
            var joint = joints[i];
            float distance = Vector3.Distance(
                dockWithTransform.TransformPoint(joint.anchor),
                toDockTransform.TransformPoint(joint.connectedAnchor)
            );
            // A joint never lengthens: if the bodies have come closer than the joint allows, its
            // length snaps down to the real gap before smoothing.
            if (distance < joint.distance)
                joint.distance = distance;
            // velocities[i] holds joint i's SmoothDamp state between frames, so it must stay
            // index-aligned with joints.
            joint.distance = Mathf.SmoothDamp(joint.distance, 0.005f, ref velocities[i], 1f);
        }
    }
}
